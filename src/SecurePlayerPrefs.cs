/*
 * Guards a registered list of PlayerPrefs keys with one MD5 checksum, kept under a key built from
 * TocToc.GetToc. Each checked get or set first recomputes the checksum and compares it. On a
 * mismatch it sets Corrupted.indeed and refuses; each successful write re-signs through Save.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecurePlayerPrefs
{
   public static void Create(params string[] _properties)
   {
      for (int i = 0; i < _properties.Length; i++)
      {
         // Names are appended without a duplicate check, so a name registered twice is hashed
         // twice.
         properties.Add(_properties[i]);
      }

      // Signs only a save that has no checksum yet, so values edited while the game was closed
      // are still refused.
      if (!PlayerPrefs.HasKey("CHECKSUM" + TocToc.GetToc()))
      {
         Save();
      }
   }

   private static string GenerateChecksum()
   {
      string text = string.Empty;

      foreach (string property in properties)
      {
         text += property;

         if (PlayerPrefs.HasKey(property))
         {
            text += PlayerPrefs.GetString(property);
         }
      }

      // Example: with properties a and b, and only a stored as 1, the hashed text is a1b followed
      // by the GetToc suffix. Changing the registration order changes the checksum.
      return TocToc.Md5Sum(text + TocToc.GetToc());
   }

   public static void Save()
   {
      PlayerPrefs.SetString("CHECKSUM" + TocToc.GetToc(), GenerateChecksum());

      PlayerPrefs.Save();
   }

   private static bool HasBeenEdited()
   {
      // A missing checksum counts as edited, so checked calls fail until Create or Save has signed
      // the data.
      if (!PlayerPrefs.HasKey("CHECKSUM" + TocToc.GetToc()))
      {
         return true;
      }
      string stored = PlayerPrefs.GetString("CHECKSUM" + TocToc.GetToc());
      string generated = GenerateChecksum();

      return !TocToc.CompareHashes(stored, generated);
   }

   public static string GetString(string name, string def_value = "")
   {
      if (!properties.Contains(name))
      {
         Debug.Log("Properties not found");
         return null;
      }
      else if (HasBeenEdited())
      {            
         Corrupted.indeed = true;
         return null;
      }
      else if (!PlayerPrefs.HasKey(name))
      {
         // A missing registered key is filled with the default and re-signed, so later reads
         // return that same value.
         PlayerPrefs.SetString(name, def_value);
         Save();
         return def_value;
      }
               
      return PlayerPrefs.GetString(name);
   }

   public static int GetInt(string name, int def_value)
   {
      string value = GetString(name, def_value + string.Empty);

      // A refused or unregistered read yields -1 instead of the default.
      return value == null ? -1 : int.Parse(value);
   }

   public static float GetFloat(string name, float def_value)
   {
      string value = GetString(name, def_value + string.Empty);

      return value == null ? -1f : float.Parse(value);
   }

   public static bool SetString(string name, string value)
   {
      if (!properties.Contains(name))
      {
         Debug.Log("Property not defined");
         return false;
      }
      else if (HasBeenEdited())
      {
         Corrupted.indeed = true;
         return false;
      }

      PlayerPrefs.SetString(name, value);

      Save();
      return true;
   }
   public static bool SetInt(string name, int value)
   {
      return SetString(name, value + string.Empty);
   }

   public static bool SetFloat(string name, float value)
   {
      return SetString(name, value + string.Empty);
   }

   public static bool ForceString(string name, string value)
   {      
      // Writes straight to PlayerPrefs, skipping the registration check and re-signing. For a
      // registered name, the next checked call sees a mismatch unless Save runs first.
      PlayerPrefs.SetString(name, value);

      return true;
   }

   private static List<string> properties = new List<string>();
}
