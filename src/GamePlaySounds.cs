/*
 * Holds the game's sound clips, set in the Inspector, behind a static instance so other code can
 * reach them; the class plays nothing itself. Awake keeps the first instance and destroys any
 * later duplicate's whole GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class GamePlaySounds : MonoBehaviour
{
    public static GamePlaySounds instance;
    public AudioClip puzzle_piece_Drag,
        puzzle_Right_place_match_1_Piece,
        puzzle_Right_place_match_3_Piece,         // 3 pieces
        puzzle_Right_place_match_4_Piece,
        pieces_generate_sounds,
        Image_Done_Camera_Flash,
        puzzle_piece_Drag_Reverse,
        Satisfaction_Appear,
        Last_Piece_Drag_Magic,
        Setting_BG_Chang_Whoosh_in,
        Setting_BG_Chang_Whoosh_out,
        Level_Completes_butterfly_Coins_collect,
        puzzle_Right_place_match_Last_Piece,
        Puzzle_Blast,
        Opponent_Piece_Break,
        magic_flying_butterfly,
        Level_Completes_Music,
        Section_completed_Sound,
        Edge_Power_Sound;
    /// <summary>
    /// Starts empty; clips are filled in the Inspector, and nothing here picks among them.
    /// </summary>
    public List<AudioClip> Level_Complete_Puzzle_Sound = new List<AudioClip>();
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }



}
