/*
 * Holds per-player data: a serializable save record with a name and a best time, plus the player's
 * pad index, image, storage device and per-session fields. FlushDynamicData resets the session
 * fields, and UpdateTime accumulates elapsed time and raises the saved best time whenever the
 * current run exceeds it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace TalbeNor
{
    [System.Serializable]
    public struct SaveGame
    {
        public string m_Name;
        public float m_fBestTime;
        
        /// <summary>
        /// The int argument is ignored; it only gives the struct a constructor that sets the name
        /// to an empty string.
        /// </summary>
        public SaveGame(int iFake)
        {
            m_Name = "";
            m_fBestTime = 0.0f;
        }

        public SaveGame(SaveGame save)
        {
            m_Name = save.m_Name;
            m_fBestTime = save.m_fBestTime;
        }

        /// <summary>
        /// Two records are equal when both name and best time match; the != operator is the exact
        /// negation.
        /// </summary>
        public static bool operator== (SaveGame first, SaveGame second)
        {
            bool bEquals = true;
            bEquals = first.m_Name == second.m_Name;
            bEquals &= first.m_fBestTime == second.m_fBestTime;
            return bEquals;
        }

        public static bool operator !=(SaveGame first, SaveGame second)
        {
            bool bEquals = true;
            bEquals = first.m_Name == second.m_Name;
            bEquals &= first.m_fBestTime == second.m_fBestTime;
           return !bEquals;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equals and GetHashCode defer to the value-type defaults rather than to the operators
        /// above.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            return base.Equals(obj);
        }
    }

    public class PlayerData
    {
        // Save game
        public SaveGame m_SaveData;

        // Gameplay
        public bool m_bYetSaved;            // Dynamic
        public bool m_bNewLevelAward;       // Dynamic
        public float m_fCurrentTime;        // Dynamic

        // Device
        public StorageDevice m_StorageDevice;

        // Interface
        public bool m_bStorageShown;

        //Hardware data
        public PlayerIndex m_Index;
        public Texture2D m_Image;
        public bool m_bVibrateLeft;       // Dynamic
        public float m_fVibrationLeftTime;// Dynamic 
        public bool m_bVibrateRight;      // Dynamic
        public float m_fVibrationRightTime;// Dynamic

        public PlayerData()
        {
            // The default struct value leaves m_Name null, unlike SaveGame(0), which sets it to an
            // empty string.
            m_SaveData = new SaveGame();
            m_Index = PlayerIndex.One;
            m_Image = null;
            m_StorageDevice = null;
            m_bStorageShown = false;
            FlushDynamicData();
        }

        /// <summary>
        /// Dynamic fields are reset first and only the two award flags among them are copied back,
        /// so current time and vibration state start from zero. The storage device and image are
        /// shared by reference.
        /// </summary>
        public PlayerData(PlayerData playerdata)
        {
            FlushDynamicData();
            m_bStorageShown = playerdata.m_bStorageShown;
            m_SaveData = new SaveGame(playerdata.m_SaveData);
            m_bYetSaved = playerdata.m_bYetSaved;
            m_bNewLevelAward = playerdata.m_bNewLevelAward;
            m_Index = playerdata.m_Index;
            m_Image = playerdata.m_Image;
            m_StorageDevice = playerdata.m_StorageDevice;
        }

        public void FlushDynamicData()
        {
            m_bYetSaved = false;
            m_bNewLevelAward = false;
            m_fCurrentTime = 0.0f;
            m_bVibrateLeft = false;
            m_bVibrateRight = false;
            m_fVibrationRightTime = 0.0f;
            m_fVibrationLeftTime = 0.0f;
        }

        /// <summary>
        /// Example: with a best of 30 and a current time of 29.5, adding 1 gives 30.5, which
        /// becomes the new best.
        /// </summary>
        public void UpdateTime(float fElapsedSec)
        {
            m_fCurrentTime += fElapsedSec;
            if (m_fCurrentTime > m_SaveData.m_fBestTime)
            {
                m_SaveData.m_fBestTime = m_fCurrentTime;
            }
        }
    }
}
