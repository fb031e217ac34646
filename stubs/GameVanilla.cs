// Stand-in for the GameVanilla match-3 kit, which is not here: the game scene's level and the two
// calls the panels make into it, which only log that they ran.
using UnityEngine;

namespace GameVanilla.Game.Common
{
    public enum LimitType { Moves, Time }

    public class Level
    {
        public LimitType limitType = LimitType.Moves;
    }
}

namespace GameVanilla.Game.Scenes
{
    public class GameScene : MonoBehaviour
    {
        public static GameScene Instance;
        public Common.Level level = new Common.Level();

        private void Awake() => Instance = this;
        public void Continue() => Debug.Log("GameScene.Continue");
        public void OpenLevelGoalsPopup() => Debug.Log("GameScene.OpenLevelGoalsPopup");
    }
}
