/*
 * Tests smaller pieces used around the save system: the mapping from the saved Quality to a
 * resolution, looking up a curve asset's entry, copying the player logs, deep copies of
 * containers, the bot record's Resolve and Wipe, and the string list helpers.
 */
using System.Collections.Generic;
using System.IO;
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    public class MiscTests : EngineTest
    {
        [Fact]
        public void GetCurrentResolution_MapsTheSavedQuality()
        {
            var core = Start().core;
            var sizes = new List<int>();
            // Quality -1 gives 512, 0.3 gives 1024, 0.6 gives 2048, and both 0.75 and 2 give 3000,
            // so values past the top map to the largest size.
            foreach (var quality in new[] { -1f, 0.3f, 0.6f, 0.75f, 2f })
            {
                core.SetFloat("Quality", quality);
                sizes.Add(LocalQualitySettings.GetCurrentResolution());
            }
            Assert.Equal(new[] { 512, 1024, 2048, 3000, 3000 }, sizes);
        }

        [Fact]
        public void CurveAsset_EvaluatesTheChosenEntry()
        {
            var asset = ScriptableObject.CreateInstance<AnimationCurveAsset>();
            asset.curveEntries = new[]
            {
                new AnimationCurveAsset.AnimationCurveEntry { curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) },
                new AnimationCurveAsset.AnimationCurveEntry { name = "JumpAppear", curve = new AnimationCurve(new Keyframe(0, 2), new Keyframe(1, 4)) },
            };

            // Entry 1 at time 0.5 is expected to give 3, midway between its keys 2 and 4.
            Assert.Equal(3f, asset.Evaluate(1, 0.5f));
            // ToString gives the entry's name, or null when none is set.
            Assert.Equal("JumpAppear", asset.curveEntries[1].ToString());
            Assert.Null(asset.curveEntries[0].ToString());
        }

        [Fact]
        public void LogPaths_CopyThePlayerLogs_OrGiveEmptyWhenAbsent()
        {
            var core = Start().core;
            // An older Player.log.txt already exists; the asserts expect the copy to take its path
            // and hold the current log's text.
            File.WriteAllText(Path.Combine(folder, "Player.log"), "log");
            File.WriteAllText(Path.Combine(folder, "Player.log.txt"), "old");

            string copy = core.GetLogPath();

            // Slashes are normalized because the returned path may use '/' as separator.
            Assert.Equal(Path.Combine(folder, "Player.log") + ".txt", copy.Replace('/', Path.DirectorySeparatorChar));
            Assert.Equal("log", File.ReadAllText(copy));
            Assert.Equal("", core.GetPreviousLogPath());
        }

        [Fact]
        public void Copies_Records_AndHelpers()
        {
            // The copy is deep: adding to its Scores list and clearing its record's values leave
            // the defaults' lists at two entries each.
            var copy = Defaults.CopyGameplayAndBase();
            copy.intListList[0].value.Add(1);
            copy.customPersList[0].values.Clear();
            Assert.Equal(2, Defaults.intListList[0].value.Count);
            Assert.Equal(2, Defaults.customPersList[0].values.Count);
            // Nine entries, one for each entry the fixture's defaults hold.
            Assert.Equal(9, copy.ReturnAllEntries().Count);

            var bot = new BotInstanceData("a") { botInstanceID = 4, gameplayTweetId = "t" };
            var other = new BotInstanceData("b");
            // Resolve takes the other record's id and tweet id but keeps its own key; Wipe resets
            // them to 0 and an empty string and also keeps the key.
            other.Resolve(bot);
            bot.Wipe();
            Assert.Equal(("b", 4, "t"), (other.key, other.botInstanceID, other.gameplayTweetId));
            Assert.Equal(("a", 0, ""), (bot.key, bot.botInstanceID, bot.gameplayTweetId));

            // Every element is followed by '|', so one empty string round-trips as one empty
            // string, and an empty list as no elements.
            string joined = SaveSystemUtils.StringListToString(new List<string> { "a", "b" });
            Assert.Equal("a|b|", joined);
            Assert.Equal(new[] { "a", "b" }, SaveSystemUtils.StringToStringList(joined));
            Assert.Equal(new[] { "" }, SaveSystemUtils.StringToStringList(SaveSystemUtils.StringListToString(new List<string> { "" })));
            Assert.Empty(SaveSystemUtils.StringToStringList(SaveSystemUtils.StringListToString(new List<string>())));
        }
    }
}
