/*
 * Serializable progress record for one puzzle: its id, piece count, placed pieces, status and
 * download progress. The shorter constructor leaves isDownloadStarted false and
 * currentDownloadedCount zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PuzzlePieceData
{
    public int id;
    public int totalPieces;

    public List<int> piecesPlaced = new List<int>();
    public PuzzleStatus status;
    public bool isDownloadStarted;
    public int currentDownloadedCount;

    public PuzzlePieceData(int _id, int _totalPieces, List<int> _piecesPlaced, PuzzleStatus _status)
    {
        id = _id;
        totalPieces = _totalPieces;
        // The list is stored by reference, so the caller and this record share the same list.
        piecesPlaced = _piecesPlaced;
        status = _status;
    }

    public PuzzlePieceData(int _id, int _totalPieces, List<int> _piecesPlaced, PuzzleStatus _status, bool _isDownloadStarted, int _currentDownloadedCount)
    {
        id = _id;
        totalPieces = _totalPieces;
        piecesPlaced = _piecesPlaced;
        status = _status;
        isDownloadStarted = _isDownloadStarted;
        currentDownloadedCount = _currentDownloadedCount;
    }
}
