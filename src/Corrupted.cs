using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene shown when save data is flagged bad; it wipes progress and restarts the game scene.
/// </summary>
public class Corrupted : MonoBehaviour {

    /// <summary>
    /// Static flag set elsewhere; Start only resets saves when it is true.
    /// </summary>
    public static bool indeed;

    void Start( ) {

        if ( indeed )
        PrefsCorrupted( );
        
    }//* START

    void Update( ) {
	
	}//* UPDATE

    void PrefsCorrupted( ) {

        print("save-data corrupted!");
        // Cleared first: while the checksum is still bad the writes below are refused and set it
        // again, and Save signs the values anew, so the next pass wipes them.
        indeed = false;
        ResetPrefs( );
        // Reloads "game" only after the reset has been saved.
        SceneManager.LoadScene("game");
    }// ON CORRUPT

    public void ResetPrefs( ) {

        // Restores starting values: level 1, no experience, no orbs or kills, and every upgrade at
        // zero.
        SecurePlayerPrefs.SetFloat( "pexp", 0f );

        SecurePlayerPrefs.SetInt( "plvl", 1 );
        SecurePlayerPrefs.SetInt( "orbs", 0 );
        SecurePlayerPrefs.SetInt( "enes", 0 );

        SecurePlayerPrefs.SetInt( "up_hp", 0 );
        SecurePlayerPrefs.SetInt( "up_accuracy", 0 );
        SecurePlayerPrefs.SetInt( "up_rof", 0 );
        SecurePlayerPrefs.SetInt( "up_split", 0 );
        SecurePlayerPrefs.SetInt( "up_explode", 0 );
        SecurePlayerPrefs.SetInt( "up_mine", 0 );
        SecurePlayerPrefs.SetInt( "up_dmg", 0 );
        SecurePlayerPrefs.SetInt( "up_mag_rad", 0 );
        SecurePlayerPrefs.SetInt( "up_player_speed", 0 );

        // Written at once so a crash after the reset still finds clean data.
        SecurePlayerPrefs.Save( );
    }

    public void Quit( ) {
        Application.Quit( );
    }

    public void DownloadGame( ) {
        Application.OpenURL( "http://manual.example/games/ludumdare40/" );
    }//*
}
