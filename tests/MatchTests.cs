// Jobs J11 to J16 and J19 (match start, moving by stick and by tap, health and hold, gems, NPCs,
// camera) through the player's host and the arena, and the rules they rest on: steal and deliver
// decisions, status use and recovery, the NPC AI's choices (with the other NPCs' AI stopped).
using System;
using System.Globalization;
using System.Linq;
using Fenroro.GameMain;
using Fenroro.GameMain.CharacterAIUtilities;
using Fenroro.GameMain.CharacterComponent;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Container = Fenroro.GameMain.CharacterContainer;

namespace Tests
{
    public class MatchTests : GameTest
    {
        // Boots, then starts an offline match from the menu; returns the player once the match is
        // initialized and the NPCs fill both teams.
        private Character StartMatch(int controlType)
        {
            Enter("offlineButton", () =>
            {
                // Not a first launch, so the stored control type stays as given. CharIndex 2 is
                // what J11 later sees as SpeciesId 2.
                PlayerPrefs.SetInt("IsInitialLaunch", 0);
                PlayerPrefs.SetInt("ControlType", controlType);
                PlayerPrefs.SetInt("CharIndex", 2);
            });
            // Four characters means the player plus the three NPCs. Before the container exists,
            // Characters gives an empty array, so the condition simply stays false.
            WaitUntil(() => GameMainScene.HasInstance && GameMainScene.Instance.IsInitialized && Characters().Length == 4);
            // Starts the match's objects.
            EngineHost.Frame();
            return CharacterManager.Instance.Player;
        }

        private static Character[] Characters()
        {
            // HasInstance is checked first, so polling before the match exists gives an empty
            // array instead of touching Instance.
            return Container.HasInstance ? Container.Instance.Characters.ToArray() : new Character[0];
        }

        // Stops the NPCs' AI and sends every character, the player too, to its own far corner,
        // standing; the test then moves them itself.
        private Character[] Puppets()
        {
            var all = Characters();
            for (int i = 0; i < all.Length; i++)
            {
                // A disabled NPC no longer runs its AI through Character.Update; RunAi can step it
                // by hand instead. The player stays enabled.
                all[i].enabled = !all[i].IsNpc;
                // Index to corner: 0 goes to (-25, -25), 1 to (25, -25), 2 to (-25, 25) and 3 to
                // (25, 25), so no two characters start near each other.
                Place(all[i], i % 2 == 0 ? -25f : 25f, i < 2 ? -25f : 25f);
            }
            // Half a second lets the characters settle before a test starts moving them.
            EngineHost.RunSeconds(0.5f);
            return all;
        }

        private static void Place(Character character, float x, float z)
        {
            // The model is stopped and its dash and hold flags are cleared before the move, so the
            // character arrives standing. y is set to 0, the ground height J11 checks.
            character.Model.Stop();
            character.Model.SetDash(false);
            character.Model.SetHoldOn(false);
            character.transform.position = new Vector3(x, 0f, z);
        }

        private static Character Npc(TeamId team)
        {
            // First throws if the team has no NPC. With two characters per team and only one
            // player, each team has at least one NPC.
            return Characters().First(x => x.IsNpc && x.TeamId == team);
        }

        private static float Flat(Vector3 a, Vector3 b)
        {
            // a and b are copies of the callers' Vector3 structs, so zeroing y here changes
            // nothing outside. For example, (3, 5, 4) and (0, 0, 0) give 5.
            a.y = b.y = 0f;
            return Vector3.Distance(a, b);
        }

        // Taps the world where this ground point shows on screen.
        private void Tap(Vector3 point)
        {
            var p = PlayerCamera.Instance.Camera.WorldToScreenPoint(point);
            // Invariant culture with one decimal keeps a period as the decimal point, as in "down
            // WorldView 640.0 390.5", on any locale.
            Do(string.Format(CultureInfo.InvariantCulture, "down WorldView {0:F1} {1:F1}", p.x, p.y));
            Do("up");
        }

        // Runs the AI each frame (as Character.Update does for an NPC) until the condition holds.
        private void RunAi(CharacterAI ai, Func<bool> condition, float seconds)
        {
            WaitUntil(() =>
            {
                // The condition is checked before each AI step, so no step runs once it holds. The
                // seconds value limits the whole wait.
                if (condition())
                {
                    return true;
                }
                ai.Update(EngineHost.FrameTime);
                return false;
            }, seconds);
        }

        [Fact]
        public void J11_MatchStartsWithThePlayerAtItsBaseAndNpcsFillingBothTeams()
        {
            var player = StartMatch(0);
            // Species 2 matches the CharIndex stored in StartMatch.
            Assert.Equal("Ann", player.PlayerName);
            Assert.Equal(2, player.SpeciesId.Value);
            Assert.False(player.IsNpc);
            var home = GemManager.Instance.GetTeamBase(player.TeamId).transform.position;
            // The player must start within 2.01 units of its own base, height ignored, and exactly
            // at ground level.
            Assert.InRange(Flat(player.transform.position, home), 0f, 2.01f);
            Assert.Equal(0f, player.transform.position.y, 3);
            var all = Characters();
            // Three NPCs and two Red members among four characters leave two on each side.
            Assert.Equal(3, all.Count(x => x.IsNpc));
            Assert.Equal(2, all.Count(x => x.TeamId == TeamId.Red));
            foreach (var team in new[] { TeamId.Red, TeamId.Blue })
            {
                // At the start, each gem is owned by its own base.
                Assert.Same(GemManager.Instance.GetTeamBase(team), GemManager.Instance.GetGem(team).Owner);
            }
            var bgm = GameSoundManager.Instance.GetComponent<AudioSource>();
            Assert.True(bgm.isPlaying);
            Assert.Equal("BgmSetting.Play", bgm.clip.name);
        }

        [Fact]
        public void J12_StickMovesRelativeToTheCameraDashesWhenPushedFarAndStopsWhenReleased()
        {
            var player = StartMatch(0);
            // Turns the camera a quarter round the player: the stick's up is now the camera's forward.
            PlayerCamera.Instance.transform.RotateAround(player.transform.position, Vector3.up, player.transform.position.x > 0f ? -90f : 90f);
            // One frame applies the turn before the camera's forward is read.
            EngineHost.Frame();
            // Scaling by (1, 0, 1) drops the camera's tilt, and normalizing gives the ground
            // direction the stick's up should follow.
            var forward = Vector3.Scale(PlayerCamera.Instance.transform.forward, new Vector3(1f, 0f, 1f)).normalized;
            var start = player.transform.position;
            // A press at (256, 380) is a small push up on the stick, enough to run.
            Do("down VirtualStick 256 380");
            Host.Wait(1f);
            Assert.Equal(CharacterModelStateId.Run, player.Model.State);
            var moved = player.transform.position - start;
            // A dot product above 0.95 allows about 18 degrees between the move and the camera's
            // forward.
            Assert.True(Vector3.Dot(moved.normalized, forward) > 0.95f, "moved " + moved + ", camera forward " + forward);
            var health = player.Status.Health;
            // 170 px up of the stick area's 180 px half-height (its half-width is 192) is past the dash threshold.
            Do("move 256 422");
            Host.Wait(0.5f);
            Assert.Equal(CharacterModelStateId.Dash, player.Model.State);
            // Pushing further, to 445, keeps the dash going, and the dash must have used health.
            Do("move 256 445");
            Host.Wait(0.5f);
            Assert.Equal(CharacterModelStateId.Dash, player.Model.State);
            Assert.True(player.Status.Health < health);
            // On release the player stops in place: half a second later the position is unchanged
            // while health recovers.
            Do("up");
            Host.Wait(0.5f);
            Assert.Equal(CharacterModelStateId.Idle, player.Model.State);
            var stopped = player.transform.position;
            health = player.Status.Health;
            Host.Wait(0.5f);
            Assert.Equal(stopped, player.transform.position);
            Assert.True(player.Status.Health > health);
        }

        [Fact]
        public void J12_RushButtonDashesAndKeyCStopsInTapMode()
        {
            // In tap mode, a tap 15 units ahead starts a run, RushButton2 dashes while held, and
            // its release returns to running.
            var player = StartMatch(1);
            var far = player.transform.position + player.transform.forward * 15f;
            Tap(far);
            Host.Wait(0.5f);
            Assert.Equal(CharacterModelStateId.Run, player.Model.State);
            Do("down RushButton2");
            Host.Wait(0.2f);
            Assert.Equal(CharacterModelStateId.Dash, player.Model.State);
            Do("up");
            Host.Wait(0.2f);
            Assert.Equal(CharacterModelStateId.Run, player.Model.State);
            // Key C stops the move and removes the destination marker.
            Do("key C down");
            Do("key C up");
            Host.Wait(0.3f);
            Assert.Equal(CharacterModelStateId.Idle, player.Model.State);
            Assert.Null(Host.Find("DestinationMarker(Clone)"));
        }

        [Fact]
        public void J13_TapOnTheGroundMovesThereAndATapOnALockonIconChasesItsTarget()
        {
            var player = StartMatch(1);
            // The NPCs are stopped and sent to corners so only the player acts, and the player
            // then starts from the centre.
            Puppets();
            Place(player, 0f, 0f);
            EngineHost.Frame();
            var forward = Vector3.Scale(PlayerCamera.Instance.transform.forward, new Vector3(1f, 0f, 1f)).normalized;
            // The point lies 6 units along the camera's ground forward and 4 along x from the
            // centre.
            var point = new Vector3(4f, 0f, 0f) + forward * 6f;
            Tap(point);
            var marker = Host.Find("DestinationMarker(Clone)");
            Assert.NotNull(marker);
            // The marker must land within 0.1 of the point. The player must end idle within 0.5 of
            // it, and the marker must then be gone.
            Assert.True(Flat(marker.transform.position, point) < 0.1f);
            WaitUntil(() => player.Model.State == CharacterModelStateId.Idle, 5f);
            Assert.True(Flat(player.transform.position, point) < 0.5f);
            Assert.Null(Host.Find("DestinationMarker(Clone)"));

            // An enemy ahead gets a lock-on icon; a tap on it chases it as it moves.
            var target = Npc(player.TeamId.GetEnemyTeamId());
            // The enemy NPC goes 8 units beyond the point along the camera's forward, where it
            // gets a lock-on icon.
            Place(target, point.x + forward.x * 8f, point.z + forward.z * 8f);
            Host.Wait(0.2f);
            var icons = (System.Collections.Generic.Dictionary<ITeamObject, LockonTargetIcon>)Player.Ui.Get(LockonTargetIconManager.Instance, "iconMap");
            // The icon's button event is raised directly instead of through a screen tap.
            icons[target].GetComponent<Button>().onClick.Invoke();
            Host.Wait(0.3f);
            // The target then moves 5 units along x, and within five seconds the player must come
            // within 1 unit of its new spot.
            Place(target, target.transform.position.x + 5f, target.transform.position.z);
            WaitUntil(() => Flat(player.transform.position, target.transform.position) < 1f, 5f);
        }

        [Fact]
        public void J14_RunningUsesHealthStandingRestoresItHoldingUsesHoldPowerAndTheBarsFollow()
        {
            var player = StartMatch(1);
            var health = Host.Find("HealthSlider").GetComponent<Slider>();
            var hold = Host.Find("HoldSlider").GetComponent<Slider>();
            // Running toward a point 15 units ahead uses health, and the health bar shows the used
            // share, 1 - health/max, within 0.01.
            Tap(player.transform.position + player.transform.forward * 15f);
            Host.Wait(1f);
            Assert.Equal(CharacterModelStateId.Run, player.Model.State);
            Assert.True(player.Status.Health < player.Status.MaxHealth);
            Assert.InRange(health.value - (1f - player.Status.Health / player.Status.MaxHealth), -0.01f, 0.01f);
            // After a stop with C, health is sampled half a second later and must rise over the
            // next half second.
            Do("key C down");
            Do("key C up");
            Host.Wait(0.5f);
            var used = player.Status.Health;
            Host.Wait(0.5f);
            Assert.True(player.Status.Health > used);

            // HoldButton2 puts the player in HoldOn and uses hold power, and the hold bar mirrors
            // it the same way the health bar does.
            Do("down HoldButton2");
            Host.Wait(0.5f);
            Assert.Equal(CharacterModelStateId.HoldOn, player.Model.State);
            Assert.True(player.Status.HoldOnPower < player.Status.MaxHoldOnPower);
            Assert.InRange(hold.value - (1f - player.Status.HoldOnPower / player.Status.MaxHoldOnPower), -0.01f, 0.01f);
            // Held on until the power runs out, the hold ends with the button still down.
            WaitUntil(() => player.Model.State != CharacterModelStateId.HoldOn, 10f);
            // The button is released only after the hold has ended by itself.
            Do("up");
        }

        [Fact]
        public void Status_UsesAndRestoresAtTheSettingsRatesScaledByStaminaAndRecovery()
        {
            // Default settings and a species with 50 in each stat; the checks below expect the
            // setting's plain rates at these stats.
            var setting = new GameMainSetting.CharacterSetting();
            var status = new CharacterStatus(new SpeciesVo(new SpeciesId(0), 50, 50, 50, 50), setting);
            var max = status.MaxHealth;
            // Update takes a state and a number of seconds. One second of Run takes
            // HealthConsumeSpeedOnRun, one of Dash takes HealthConsumeSpeedOnDash, and Walk takes
            // nothing.
            status.Update(CharacterModelStateId.Run, 1f);
            Assert.Equal(max - setting.HealthConsumeSpeedOnRun, status.Health, 2);
            status.Update(CharacterModelStateId.Dash, 1f);
            Assert.Equal(max - setting.HealthConsumeSpeedOnRun - setting.HealthConsumeSpeedOnDash, status.Health, 2);
            status.Update(CharacterModelStateId.Walk, 1f);
            Assert.Equal(max - setting.HealthConsumeSpeedOnRun - setting.HealthConsumeSpeedOnDash, status.Health, 2);
            // HoldOn restores health at HealthRecoverySpeed while it uses hold power at
            // HoldOnConsumeSpeed.
            status.Update(CharacterModelStateId.HoldOn, 1f);
            Assert.Equal(max - setting.HealthConsumeSpeedOnRun - setting.HealthConsumeSpeedOnDash + setting.HealthRecoverySpeed, status.Health, 2);
            Assert.Equal(status.MaxHoldOnPower - setting.HoldOnConsumeSpeed, status.HoldOnPower, 2);
            // 100 s of rest refills both values to their maximums and no further, and 100 s of
            // dashing brings health down to 0, not below.
            status.Update(CharacterModelStateId.Idle, 100f);
            Assert.Equal(new[] { max, status.MaxHoldOnPower }, new[] { status.Health, status.HoldOnPower });
            status.Update(CharacterModelStateId.Dash, 100f);
            Assert.Equal(0f, status.Health);

            // More stamina holds more, more recovery restores faster.
            var strong = new CharacterStatus(new SpeciesVo(new SpeciesId(0), 100, 100, 50, 50), setting);
            Assert.True(strong.MaxHealth > max);
            strong.Update(CharacterModelStateId.Dash, 1f);
            strong.Update(CharacterModelStateId.Idle, 1f);
            // After one second of dash and one of rest, health must stand more than
            // HealthRecoverySpeed above max minus one second of plain dash use.
            Assert.True(strong.Health - (strong.MaxHealth - setting.HealthConsumeSpeedOnDash) > setting.HealthRecoverySpeed);
        }

        [Fact]
        public void J15_ContactTakesTheEnemyGemFromItsBaseADashingEnemyRobsTheCarrierWhoDeliversItHome()
        {
            StartMatch(1);
            // Puppets stops the NPCs' AI, so the test steers the carrier and the thief itself.
            Puppets();
            var carrier = Npc(TeamId.Blue);
            var thief = Npc(TeamId.Red);
            var redBase = GemManager.Instance.RedTeamBase;
            var redGem = GemManager.Instance.GetGem(TeamId.Red);

            Place(carrier, -20f, -8f);
            // The Blue NPC walks from (-20, -8) to the Red base and takes its gem on contact,
            // which logs a GemTransfered AToB event.
            carrier.Model.MoveTo(redBase.transform.position);
            WaitUntil(() => redGem.Owner == (IGemOwner)carrier, 5f);
            Assert.Contains("##EVENT## GemTransfered AToB", Log);
            Place(carrier, 0f, 0f);
            Host.Wait(0.5f);
            // At the centre, the carried gem sits at the carrier's GemPosition1.
            Assert.Equal(carrier.GemPosition1, redGem.transform.position);

            Place(thief, 0f, -8f);
            // The Red NPC dashes at the carrier from 8 units away. The rob must move the gem to
            // the thief and knock the carrier into Rolling.
            thief.Model.SetDash(true);
            thief.Model.MoveTo(carrier.transform.position);
            WaitUntil(() => redGem.Owner == (IGemOwner)thief, 5f);
            Assert.Equal(CharacterModelStateId.Rolling, carrier.Model.State);

            // Walking home returns the Red gem to the Red base. One gem home is not a win, and 0.1
            // s later the gem rests at the base's GemPosition1.
            thief.Model.SetDash(false);
            thief.Model.MoveTo(redBase.transform.position);
            WaitUntil(() => redGem.Owner == (IGemOwner)redBase, 10f);
            Assert.False(GameMainScene.Instance.IsCompleted);
            Host.Wait(0.1f);
            Assert.Equal(redBase.GemPosition1, redGem.transform.position);
        }

        [Fact]
        public void Steal_OnlyADashingEnemyRobsAWeakCarrier()
        {
            var player = StartMatch(1);
            Puppets();
            var victim = Npc(TeamId.Blue);
            var enemy = Npc(TeamId.Red);
            var ally = Characters().First(x => x.TeamId == TeamId.Blue && x != victim);
            foreach (var runner in new[] { enemy, ally })
            {
                runner.Model.SetDash(true);
                // Both dash 40 units along z toward the other half, from z -25 to 15 or from 25 to
                // -15, so they are still dashing at the check after 0.8 s.
                runner.Model.MoveTo(runner.transform.position + (runner.transform.position.z < 0 ? 40f : -40f) * Vector3.forward);
            }
            Host.Wait(0.8f);
            Assert.Equal(new[] { CharacterModelStateId.Dash, CharacterModelStateId.Dash, CharacterModelStateId.Idle },
                new[] { enemy.Model.State, ally.Model.State, victim.Model.State });
            // Only the dashing enemy may rob the idle victim; a dashing ally may not, the reverse
            // fails, and a base never qualifies.
            Assert.True(victim.IsStealable(enemy));
            Assert.False(victim.IsStealable(ally));
            Assert.False(enemy.IsStealable(victim));
            Assert.False(victim.IsStealable(GemManager.Instance.RedTeamBase));
            // Holding on protects the victim even from the dashing enemy.
            victim.Model.SetHoldOn(true);
            Host.Wait(0.1f);
            Assert.Equal(CharacterModelStateId.HoldOn, victim.Model.State);
            Assert.False(victim.IsStealable(enemy));
            // With the enemy back to running and the victim released, running alone is not enough
            // to rob.
            enemy.Model.SetDash(false);
            Host.Wait(0.2f);
            victim.Model.SetHoldOn(false);
            Host.Wait(0.1f);
            Assert.Equal(CharacterModelStateId.Run, enemy.Model.State);
            Assert.False(victim.IsStealable(enemy));
        }

        [Theory]
        [InlineData(true, false, false)]
        [InlineData(false, true, true)]
        [InlineData(true, true, true)]
        public void Deliver_HomeTakesItsGemBackAndBothGemsHomeWin(bool ownGem, bool enemyGem, bool wins)
        {
            // The cases are own gem only with no win, enemy gem only with a win, and both gems
            // with a win. In each, the Blue base ends up owning the Blue gem, whether carried back
            // or never taken.
            StartMatch(1);
            Puppets();
            var carrier = Npc(TeamId.Blue);
            var home = GemManager.Instance.BlueTeamBase;
            var blueGem = GemManager.Instance.GetGem(TeamId.Blue);
            if (ownGem)
            {
                blueGem.ChangeOwner(carrier);
            }
            if (enemyGem)
            {
                GemManager.Instance.GetGem(TeamId.Red).ChangeOwner(carrier);
            }
            Place(carrier, 20f, -8f);
            carrier.Model.MoveTo(home.transform.position);
            // The wait ends on a win or once HasGem turns false, whichever comes first.
            WaitUntil(() => GameMainScene.Instance.IsCompleted || !carrier.HasGem(), 5f);
            Assert.Equal(wins, GameMainScene.Instance.IsCompleted);
            Assert.Same(home, blueGem.Owner);
            // The GemCompleted event is logged just in the winning cases.
            Assert.Equal(wins, Log.Contains("##EVENT## GemCompleted"));
        }

        [Fact]
        public void Destroy_ACarriersGemsGoBackToTheirBases()
        {
            StartMatch(1);
            Puppets();
            var carrier = Npc(TeamId.Blue);
            var redGem = GemManager.Instance.GetGem(TeamId.Red);
            redGem.ChangeOwner(carrier);
            // The listener keeps the last transfer context. sent stays null if no event fires, and
            // the Assert.Same below then fails.
            GemTransferContext sent = null;
            GemManager.Instance.GemTransfered.AddListener(x => sent = x);
            // Destroying the carrier must send the Red gem back to the Red base's GemPosition1,
            // and no exception may appear in the log.
            PhotonNetwork.Destroy(carrier.gameObject);
            Host.Wait(0.1f);
            Assert.Same(GemManager.Instance.RedTeamBase, redGem.Owner);
            Assert.Equal(GemManager.Instance.RedTeamBase.GemPosition1, redGem.transform.position);
            // The event names the carrier that lost the gem and the base that took it back.
            Assert.Same(carrier, sent.A);
            Assert.Same(GemManager.Instance.RedTeamBase, sent.B);
            Assert.True(Log.Contains("##EVENT## GemTransfered"), Log);
            Assert.DoesNotContain("Exception", Log);
        }

        [Fact]
        public void J16_NpcsTakeAndCarryGemsUntilATeamWins()
        {
            StartMatch(1);
            // A full match with every NPC's AI running, with a limit of 600 seconds for a team to
            // win.
            WaitUntil(() => GameMainScene.Instance.IsCompleted, 600f);
            Assert.Contains("##EVENT## GemTransfered AToB", Log);
            Assert.Contains("##EVENT## GemCompleted", Log);
        }

        [Fact]
        public void Ai_GoesForTheEnemyGemAndCarriesItHome()
        {
            StartMatch(1);
            Puppets();
            var npc = Npc(TeamId.Blue);
            Place(npc, 0f, 0f);
            // A CharacterAI is built for the disabled NPC and stepped by RunAi.
            var ai = new CharacterAI(npc, 5);
            var redGem = GemManager.Instance.GetGem(TeamId.Red);
            // Its first move from the centre must go toward negative x, where the enemy gem lies.
            // It must then take the Red gem and win by bringing it home.
            RunAi(ai, () => Flat(npc.transform.position, Vector3.zero) > 3f, 3f);
            Assert.True(npc.transform.position.x < -3f, "went to " + npc.transform.position);
            RunAi(ai, () => redGem.Owner == (IGemOwner)npc, 60f);
            RunAi(ai, () => GameMainScene.Instance.IsCompleted, 90f);
            Assert.Contains("##EVENT## GemCompleted", Log);
        }

        [Fact]
        public void Ai_ChasesTheCarrierOfItsGemAndDashesWhenClose()
        {
            StartMatch(1);
            Puppets();
            var npc = Npc(TeamId.Blue);
            var carrier = Npc(TeamId.Red);
            var blueGem = GemManager.Instance.GetGem(TeamId.Blue);
            blueGem.ChangeOwner(carrier);
            Place(npc, 0f, -10f);
            Place(carrier, 0f, 10f);
            // The Red carrier of the Blue gem is 20 units straight ahead along z. The NPC must
            // close in on a straight line (x within 1 by z = -5), dash once within
            // DashToEnemyDistanceRange.Max, and take the gem back.
            var ai = new CharacterAI(npc, 5);
            RunAi(ai, () => npc.transform.position.z > -5f, 5f);
            Assert.InRange(npc.transform.position.x, -1f, 1f);
            RunAi(ai, () => npc.Model.State == CharacterModelStateId.Dash, 5f);
            Assert.InRange(Flat(npc.transform.position, carrier.transform.position), 0f, GameMainSetting.Instance.AI.DashToEnemyDistanceRange.Max);
            RunAi(ai, () => blueGem.Owner == (IGemOwner)npc, 5f);
        }

        [Fact]
        public void Ai_HoldsOnWhenCarryingWithAnEnemyNear()
        {
            StartMatch(1);
            Puppets();
            var npc = Npc(TeamId.Blue);
            var enemy = Npc(TeamId.Red);
            GemManager.Instance.GetGem(TeamId.Red).ChangeOwner(npc);
            Place(npc, 0f, 0f);
            Place(enemy, 0f, 4f);
            // While carrying the Red gem with an enemy 4 units away, the NPC must hold on, and
            // once the enemy is sent to a far corner it must move again.
            var ai = new CharacterAI(npc, 5);
            RunAi(ai, () => npc.Model.State == CharacterModelStateId.HoldOn, 3f);
            Place(enemy, -25f, 25f);
            RunAi(ai, () => npc.Model.State.IsMoving(), 3f);
        }

        [Fact]
        public void Ai_RestsWhenTiredUntilHealthComesBack()
        {
            StartMatch(1);
            Puppets();
            var npc = Npc(TeamId.Blue);
            Place(npc, 0f, 0f);
            ((CharacterStatus)npc.Status).Update(CharacterModelStateId.Dash, 100f);
            // With health drained to 0, the NPC must stay at the centre until health passes half.
            // It must then move on with health at least RestCancelHealhRate of the maximum, where
            // 0.99 allows for float error.
            var ai = new CharacterAI(npc, 5);
            RunAi(ai, () => npc.Status.Health > 0.5f * npc.Status.MaxHealth, 20f);
            Assert.Equal(new Vector3(0f, 0f, 0f), npc.transform.position);
            RunAi(ai, () => npc.Model.State.IsMoving(), 10f);
            Assert.True(npc.Status.Health >= GameMainSetting.Instance.AI.RestCancelHealhRate * npc.Status.MaxHealth * 0.99f);
        }

        [Fact]
        public void J19_ADragOnTheWorldTurnsTheCameraWhichKeepsTurningAfterReleaseAndHoldsItsPitch()
        {
            var player = StartMatch(1);
            var rig = PlayerCamera.Instance.transform;
            var yaw = rig.eulerAngles.y;
            // Ten moves from 900 to 500 px in 40 px steps must turn the yaw by more than 5
            // degrees, and the camera must still be turning in the 0.3 s after release.
            Do("down WorldView 900 360");
            for (int x = 860; x >= 500; x -= 40)
            {
                Do("move " + x + " 360");
            }
            Do("up");
            var released = rig.eulerAngles.y;
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, released)) > 5f, "yaw " + yaw + " -> " + released);
            Host.Wait(0.3f);
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(released, rig.eulerAngles.y)) > 0.5f);

            // A drag from y 100 to 3100 goes far past any limit, so the pitch must end at 45 or
            // -30 degrees. DeltaAngle turns eulerAngles.x of 330 into -30.
            Do("down WorldView 900 100");
            for (int y = 300; y <= 3100; y += 200)
            {
                Do("move 900 " + y);
            }
            Do("up");
            Host.Wait(1f);
            var pitch = Mathf.DeltaAngle(0f, rig.eulerAngles.x);
            Assert.True(Mathf.Abs(pitch - 45f) < 0.1f || Mathf.Abs(pitch + 30f) < 0.1f, "pitch " + pitch);

            // Follows the player at its distance.
            player.transform.position += new Vector3(3f, 0f, 3f);
            // After the player moves by (3, 0, 3), the camera follows and keeps 4 units from a
            // point 0.7 above the player, checked to one decimal.
            Host.Wait(0.5f);
            Assert.Equal(4f, Vector3.Distance(rig.position, player.transform.position + Vector3.up * 0.7f), 1);
        }
    }
}
