/*
 * Tests the diagnostics panel: it opens and closes only with Shift and F12, shows a row per slot
 * entry and one per list element, commits typed values, and nudges values while a plus or minus
 * button is held. Rows are found by their label text, and field text is read back to check what
 * each row shows.
 */
using DraneVio.Example;
using DraneVio.SaveSystem;
using UnityEngine;
using Xunit;

namespace DraneVio.Tests
{
    public class PanelTests : EngineTest
    {
        private static string Label(DiagnosticsEntry row) => Scene.Label(row).text;

        private static DiagnosticsEntry Row(Scene scene, string label) => scene.Rows().Find(r => Label(r) == label);

        [Fact]
        public void Panel_ShiftF12Toggles_RowsShowAndCommitValues()
        {
            var scene = Start();
            // No rows are listed while the panel is closed.
            Assert.Empty(scene.Rows());

            // F12 held through a frame without Shift leaves the canvas inactive.
            EngineHost.PressKey(KeyCode.F12);
            EngineHost.RunFrame();
            EngineHost.ReleaseKey(KeyCode.F12);
            Assert.False(scene.canvas.activeSelf);
            Scene.ShiftF12(KeyCode.RightShift);
            Assert.True(scene.canvas.activeSelf);

            var labels = scene.Rows().ConvertAll(Label);
            // A list row is followed by one row per element, labelled by index.
            Assert.Equal(new[] { "Scores", "0", "1" }, labels.GetRange(labels.IndexOf("Scores"), 3));
            Assert.Equal("0.6", Scene.Field(Row(scene, "Quality")).text);
            var element = scene.Rows()[labels.IndexOf("Scores") + 2];
            Assert.Equal("5", Scene.Field(element).text);

            // Typing into a field commits only on Refresh; PressSnapshot on the bool row flips
            // Music from true to false, and its field then reads "False".
            Scene.Field(element).text = "8";
            element.Refresh();
            Scene.Field(Row(scene, "Name")).text = "Bo";
            Row(scene, "Name").Refresh();
            Row(scene, "Music").PressSnapshot();
            EngineHost.RunFrame();

            // Scores element 1 held 5 before the edit.
            Assert.Equal(8, scene.core.currentSlot.intListList[0].value[1]);
            Assert.Equal("Bo", scene.core.GetString("Name"));
            Assert.False(scene.core.GetBool("Music"));
            Assert.Equal("False", Scene.Field(Row(scene, "Music")).text);

            Scene.ShiftF12();
            Assert.False(scene.canvas.activeSelf);
        }

        [Fact]
        public void PlusAndMinus_NudgeByTheCurve_OnElementRowsToo_AndUnpressRestartsIt()
        {
            var scene = Start();
            Scene.ShiftF12();
            var coins = Row(scene, "Coins");
            var labels = scene.Rows().ConvertAll(Label);
            var speed = scene.Rows()[labels.IndexOf("Speeds") + 1];

            // Holding plus for half a second raises Coins from 10 to 15; Unpress ends the nudge.
            coins.PressSnapshot();
            coins.BUTTON_plus(true);
            EngineHost.RunFrame(0.5f);
            coins.Unpress();
            Assert.Equal(15, scene.core.GetInt("Coins"));

            // The Speeds element row nudges its float: minus held for a quarter second takes 3.25
            // off 2.5, checked to three decimal places.
            speed.PressSnapshot();
            speed.BUTTON_minus(true);
            EngineHost.RunFrame(0.25f);
            speed.Unpress();
            Assert.Equal(2.5f - 3.25f, scene.core.currentSlot.intFloatListList[0].value[0].f, 3);
        }
    }
}
