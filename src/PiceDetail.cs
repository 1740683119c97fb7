/*
 * Defines the data records for puzzle pieces and puzzle images. PiceDetails stores one piece's
 * identity, grid cell, positions, sprites and state flags. Its init methods link each piece to its
 * neighbours, filling the direction fields and two neighbour lists. The two serializable classes
 * only hold an identifier plus either paths and a local flag, or a loaded sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



#region PiceDetail
public class PiceDetails
{
    public int _PiceName;
    public Transform _TransformPiece;
    /// <summary>
    /// Only the four side-neighbour init methods add to this list. _AllAdjacentPieces gets every
    /// neighbour, including the diagonal ones. Neither list is checked for duplicates or nulls.
    /// </summary>
    public List<PiceDetails> _AdjacentPieces = new List<PiceDetails>();
    public List<PiceDetails> _AllAdjacentPieces = new List<PiceDetails>();

    public PiceDetails _LeftDownAdjacentPiece = null;
    public PiceDetails _LeftUpperAdjacentPiece = null;

    public PiceDetails _RightUpperAdjacentPiece = null;
    public PiceDetails _RightDownAdjacentPiece = null;

    public PiceDetails _UpAdjacentPiece = null;
    public PiceDetails _DownAdjacentPiece = null;
    public PiceDetails _RightAdjacentPiece = null;
    public PiceDetails _LeftAdjacentPiece = null;

    public bool _IsFixed = false;
    public bool _IsCounted = false;
    public bool _IsInPieceHolder = false;
    public bool _IsInScroll = false;

    public bool _IsRotated = false;
    public bool _IsCornerPice = false;

    public int _ColumnId = 0;
    public int _RowId = 0;

    //---------------USED WHILE SHUFFLING--------------

    public bool _IsShown = false;
    public bool _IsChanged = false;
    /// <summary>
    /// Starts at -1 to mean no current cell has been set yet. _ColumnId and _RowId default to 0
    /// instead.
    /// </summary>
    public int _CurColumnId = -1;
    public int _CurRowId = -1;

    //------------TO FIND FUSED PIECE--------------
    public Vector2 _DiffPosition = Vector2.zero;
    public Vector2 _OriginalPosition = Vector2.zero;
    public Vector2 _DummyPosition = Vector2.zero;
    public string _ConnectedPices = string.Empty;

    public int _PiceBelongsPartPortrait;
    public int _PiceBelongsPartLandscape;

    //-------------MASK-------------
    public Sprite _MaskSprite;
    public Sprite _BevalSprite;

    /// <summary>
    /// Leaves every link null and both neighbour lists empty.
    /// </summary>
    public PiceDetails()
    {
    }

    /// <summary>
    /// Sets only identity, grid cell, positions and sprites. Flags keep their defaults, and
    /// neighbours must be linked afterwards through the init methods.
    /// </summary>
    public PiceDetails(int PiceName, Transform TransformPiece, bool IsCornerPice, int ColumnId, int RowId, Vector2 DiffPosition, Vector2 OriginalPosition, Sprite MaskSprite, Sprite BevalSprite)
    {
        _PiceName = PiceName;
        _TransformPiece = TransformPiece;
        _IsCornerPice = IsCornerPice;
        _ColumnId = ColumnId;
        _RowId = RowId;
        _DiffPosition = DiffPosition;
        _OriginalPosition = OriginalPosition;
        _MaskSprite = MaskSprite;
        _BevalSprite = BevalSprite;
    }

    /// <summary>
    /// Sets the direction field and appends the piece to both lists. For example, after one call
    /// each to initUpAdjacentPiece and initRightUpperAdjacentPiece, _AdjacentPieces holds 1 entry
    /// and _AllAdjacentPieces holds 2. Calling it again replaces the field but adds a second list
    /// entry.
    /// </summary>
    public void initUpAdjacentPiece(PiceDetails b)
    {
        _UpAdjacentPiece = b;
        _AdjacentPieces.Add(b);
        _AllAdjacentPieces.Add(b);
    }

    public void initDownAdjacentPiece(PiceDetails b)
    {
        _DownAdjacentPiece = b;
        _AdjacentPieces.Add(b);
        _AllAdjacentPieces.Add(b);
    }

    public void initLeftAdjacentPiece(PiceDetails b)
    {
        _LeftAdjacentPiece = b;
        _AdjacentPieces.Add(b);
        _AllAdjacentPieces.Add(b);
    }

    public void initRightAdjacentPiece(PiceDetails b)
    {
        _RightAdjacentPiece = b;
        _AdjacentPieces.Add(b);
        _AllAdjacentPieces.Add(b);
    }

    /// <summary>
    /// Diagonal neighbours go into _AllAdjacentPieces only, so _AdjacentPieces stays limited to
    /// side neighbours.
    /// </summary>
    public void initLeftDownAdjacentPiece(PiceDetails b)
    {
        _LeftDownAdjacentPiece = b;
        _AllAdjacentPieces.Add(b);
    }

    public void initRightDownAdjacentPiece(PiceDetails b)
    {
        _RightDownAdjacentPiece = b;
        _AllAdjacentPieces.Add(b);
    }

    public void initLeftUpperAdjacentPiece(PiceDetails b)
    {
        _LeftUpperAdjacentPiece = b;
        _AllAdjacentPieces.Add(b);
    }

    public void initRightUpperAdjacentPiece(PiceDetails b)
    {
        _RightUpperAdjacentPiece = b;
        _AllAdjacentPieces.Add(b);
    }
}
#endregion

#region DailyPuzzleImageManage
/// <summary>
/// Serializable lets Unity's serializer include these public fields.
/// </summary>
[Serializable]
public class DailyPuzzleImageManage
{
    public string puzzleID;
    public string downloadPath;
    public string thumbnilPath;
    public bool isLocal;
}
#endregion

#region MultiplayerImageManage
[Serializable]
public class MultiplayerImageManage
{
    public string puzzleID;
    public string downloadPath;
    /// <summary>
    /// Keeps the image as a Sprite reference, where DailyPuzzleImageManage keeps only paths.
    /// </summary>
    public Sprite puzzleImage;
}
#endregion
