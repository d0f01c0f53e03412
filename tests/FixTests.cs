/*
 * Checks two Refit fixes after Start: the universal time reported in the editor, and the potential
 * torque a reaction wheel reports.
 */
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    public class FixTests : TestGame
    {
        [Fact]
        public void EditorUniversalTimeGivesTheGamesTimeInTheEditorOnly()
        {
            Start();
            Planetarium.Clock = 100;
            HighLogic.CurrentGame = new Game { UniversalTime = 500 };
            HighLogic.LoadedScene = GameScenes.EDITOR;
            // With the clock at 100 and the game at 500, the editor reports the game's 500 and
            // flight reports the clock's 100.
            Assert.Equal(500, Planetarium.GetUniversalTime());
            HighLogic.LoadedScene = GameScenes.FLIGHT;
            Assert.Equal(100, Planetarium.GetUniversalTime());
            // In the editor with no game loaded, the original runs.
            HighLogic.LoadedScene = GameScenes.EDITOR;
            HighLogic.CurrentGame = null;
            Assert.Equal(100, Planetarium.GetUniversalTime());
        }

        [Fact]
        public void ReactionWheelTorqueReportsLimitedAndAdjustedTorque()
        {
            Start();
            ModuleReactionWheel wheel = new ModuleReactionWheel { PitchTorque = 10, YawTorque = 20, RollTorque = 30, authorityLimiter = 50 };
            wheel.GetPotentialTorque(out Vector3 pos, out Vector3 neg);
            // Authority 50 halves pitch 10, yaw 20 and roll 30 to 5, 10 and 15, yet the vector
            // reads (5, 15, 10). So y holds roll and z holds yaw, and pos matches neg.
            Assert.Equal("(5.0, 15.0, 10.0)", pos.ToString());
            Assert.Equal("(5.0, 15.0, 10.0)", neg.ToString());
            wheel.adjusterCache.Add(0.5f);
            wheel.GetPotentialTorque(out pos, out neg);
            // An adjuster value of 0.5 halves every component again.
            Assert.Equal("(2.5, 7.5, 5.0)", pos.ToString());
        }
    }
}
