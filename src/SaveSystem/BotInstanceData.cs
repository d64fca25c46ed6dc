/*
 * Serializable save record, built on Pers, that holds four bot instance identifier fields under a
 * key. Wipe resets them to empty strings and zero, and Resolve copies all four from another
 * record.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace DraneVio.SaveSystem
{
    [System.Serializable]
    public class BotInstanceData : Pers
    {
        public string gameplayTweetId;
        [SerializeField]
        public string botInstanceFolderID;
        public string botStatsSheetID;
        public int botInstanceID;

        /// <summary>
        /// Newtonsoft.Json uses this empty constructor when it reads saves; the keyed constructor
        /// is for code.
        /// </summary>
        [JsonConstructor]
        public BotInstanceData() { }

        public BotInstanceData(string key)
        {
            this.key = key;
        }
        public void Wipe()
        {
            gameplayTweetId = "";
            botInstanceFolderID = "";
            botStatsSheetID = "";
            botInstanceID = 0;
  
        }
        public void Resolve(BotInstanceData incoming)
        {
            gameplayTweetId = incoming.gameplayTweetId;
            botInstanceFolderID = incoming.botInstanceFolderID;
            botStatsSheetID = incoming.botStatsSheetID;
            botInstanceID = incoming.botInstanceID;
    
        }
    }
}
