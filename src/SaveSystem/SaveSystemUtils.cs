/*
 * Writes and reads save slots as JSON through Newtonsoft, optionally encrypted with the Rijndael
 * helper and a fixed key, and packs string lists into one '|'-ended string and back. SaveSlot and
 * LoadSlot must be given the same encrypt flag for a slot, because one branch writes encrypted
 * bytes and the other reads the file as plain JSON text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Medicine;
using Newtonsoft.Json;
using UnityEngine;


namespace DraneVio.SaveSystem
{
    public class SaveSystemUtils
    {
        // encrption key for rijndael algo
        private static readonly string encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER_32CH_";

        /// <summary>
        /// Output is indented with reference loops ignored, so a reference pointing back into an
        /// object already being written is skipped instead of making serialization throw.
        /// </summary>
        public static void SaveSlot<T>(string path, T currentSlot, bool encrypt)
        {
            JsonSerializerSettings setts = new JsonSerializerSettings();
            setts.Formatting = Formatting.Indented;
            setts.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            var jsonString = JsonConvert.SerializeObject(currentSlot, setts);
            var temporaryPath = path + ".tmp";

            if (encrypt)
            {
                var myRijndael = new Rijndael();
                var encryptedText = myRijndael.Encrypt(jsonString, encryptionKey);
                Debug.Log("Saving with encryption" + path);
                File.WriteAllBytes(temporaryPath, encryptedText);
            }
            else
            {
                File.WriteAllText(temporaryPath, jsonString);
                Debug.Log("Saved game state at " + path);
            }
            // The new save is written beside the old one and then takes its place, so a failure in
            // serialization, encryption or the write leaves the old save as it was.
            File.Move(temporaryPath, path, true);
        }

        /// <summary>
        /// A missing file yields default(T), which is null for class types, so callers must treat
        /// null as no save rather than as an error.
        /// </summary>
        public static T LoadSlot<T>(string path, bool encrypt)
        {
            if (File.Exists(path))
            {
                JsonSerializerSettings setts = new JsonSerializerSettings();
                setts.Formatting = Formatting.Indented;
                setts.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                if (encrypt)
                {
                    var encryptedText = File.ReadAllBytes(path);
                    var myRijndael = new Rijndael();
                    var text = myRijndael.Decrypt(encryptedText, encryptionKey);
                    T loadedObject = JsonConvert.DeserializeObject<T>(text);

                    if (loadedObject == null)
                    {
                        Debug.LogError("Save is corrupt");
                        return default(T);
                    }

                    return loadedObject;
                }
                else
                {
                    var dataString = File.ReadAllText(path);

                    return JsonConvert.DeserializeObject<T>(dataString);
                }
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Appends '|' after every item, so ["a","b"] gives "a|b|" and an empty list gives ""; an
        /// item that itself contains '|' comes back split in two by StringToStringList.
        /// </summary>
        public static String StringListToString(List<String> strings)
        {
            String temp = "";

            foreach (String item in strings)
            {
                temp = temp + item + "|";
            }

            return temp;
        }

        public static List<String> StringToStringList(String soup)
        {
            // Every item ends in '|', so the empty piece after the last one is no item: "a|b|" gives
            // ["a","b"] and "" gives an empty list.
            List<String> seperated = soup.Split('|').ToList();
            // Split always returns at least one piece, so this index is valid even for an empty
            // input.
            if (seperated[seperated.Count - 1] == "")
                seperated.RemoveAt(seperated.Count - 1);

            return seperated;
        }

    }
}
