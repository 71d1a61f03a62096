using Xunit;

namespace Game.Tests
{
    public class MapEditorTests
    {
        [Fact]
        public void FirstFrameLeavesOnlyTheSettingsPanelOpen()
        {
            Play play = new Play("SME_MapEditor");

            Assert.Equal("True", play.Do("print MapEditorUIManager.settingsPanel.activeSelf"));
            foreach (string panel in new[] { "newMapPanel", "saveMapPanel", "prefabGroupsPanel", "mapPreviewImagePanel", "settingsButton", "objectsPanel" })
                Assert.Equal("False", play.Do("print MapEditorUIManager." + panel + ".activeSelf"));
        }
    }
}
