/*
 * Drives one NPC's CharacterModel only through its commands: MoveTo, SetDestination, SetDash,
 * SetHoldOn and Stop. Update runs only while the main scene is live and advances the AI's own
 * clock. Holding on, then resting, take priority and end the frame. Otherwise a chase re-aims at a
 * moving enemy every frame, and Decide runs only when nextDecisionTime comes due. Decide uses
 * ChooseTarget to pick a base or an enemy. Every interval and threshold comes from level-specific
 * ranges in the AI setting, drawn at random by Pick.
 */
using System.Linq;
using Fenroro.GameMain.CharacterComponent;
using UnityEngine;

namespace Fenroro.GameMain.CharacterAIUtilities
{
    /// <summary>
    /// NPC の AI。Situation と GameMainSetting.AI (レベルで割った値) で決める。
    /// 宝石を持っていたら自陣へ運ぶ。味方の宝石を持つ敵、次に敵の宝石を持つ敵を追いかける。
    /// 宝石が敵陣にあれば取りに行く。どちらの宝石も味方側なら近くの敵を追い払う。
    /// 近い敵にはダッシュし、宝石を持って敵が近いときはホールドし、疲れたら休む。決めてから次に決めるまで間を置く。
    /// 持ち主のクライアントで Character が毎フレーム呼ぶ。
    /// </summary>
    public class CharacterAI
    {
        /// <summary>
        /// Centres closer than this (m) count as touching. Gems change hands only when a contact
        /// begins, so after touching the NPC steps back and comes again.
        /// </summary>
        const float ContactDistance = 1.0f;

        /// <summary>
        /// How far (m) the NPC steps back from a target it touched or reached without effect.
        /// </summary>
        const float BackOffDistance = 3.0f;

        readonly Character character;
        readonly Situation situation;
        readonly int level;
        readonly GameMainSetting.AISetting setting;

        /// <summary>
        /// Level 1 dashes at enemies within the range's Min, level 5 within its Max.
        /// </summary>
        readonly float dashToEnemyDistance;

        /// <summary>
        /// The AI's own clock: the sum of deltaTime over frames the scene was live. Both next-times
        /// compare against it. nextDecisionTime starts at 0, so the first live frame decides at
        /// once.
        /// </summary>
        float time;
        float nextDecisionTime;
        float nextDangerCheckTime;

        /// <summary>
        /// Picked when a hold starts; the hold ends once HoldOnPowerRate falls to or below it.
        /// </summary>
        bool isHoldingOn;
        float holdOnCancelRate;

        /// <summary>
        /// Decide starts a rest when HealthRate drops below restRequiredRate; a new threshold is
        /// drawn after each rest.
        /// </summary>
        bool isResting;
        float restRequiredRate;

        /// <summary>
        /// 追いかけている相手 (キャラクターのときは毎フレーム目的地を合わせる)
        /// </summary>
        Transform chaseTarget;

        public CharacterAI(Character character, int level)
        {
            this.character = character;
            this.level = level;
            situation = new Situation(character);
            setting = GameMainSetting.Instance.AI;

            var dashRange = setting.DashToEnemyDistanceRange;
            // Mathf.Lerp clamps t. Level 1 gives t=0 (Min), level 3 gives 0.5 (halfway), level 5
            // gives 1 (Max), and levels above 5 stay at Max.
            dashToEnemyDistance = Mathf.Lerp(dashRange.Min, dashRange.Max, (level - 1) / 4f);
            restRequiredRate = Pick(setting.RestRequiredHealhRateRange(level));
            // The first danger check waits one interval instead of happening on the first frame.
            nextDangerCheckTime = Pick(setting.DangerCheckInterval(level));
        }

        CharacterModel Model
        {
            get { return character.Model; }
        }

        float HealthRate
        {
            // For example, 30 health of 120 gives 0.25.
            get { return character.Status.Health / character.Status.MaxHealth; }
        }

        float HoldOnPowerRate
        {
            get { return character.Status.HoldOnPower / character.Status.MaxHoldOnPower; }
        }

        public void Update(float deltaTime)
        {
            var scene = GameMainScene.Instance;
            // While the scene is not live, time does not advance, so all timers resume where they
            // stopped.
            if (!scene.IsInitialized || scene.IsCompleted)
            {
                return;
            }

            time += deltaTime;

            // The || short-circuits, so rest is not checked while holding on. Either one returning
            // true skips chasing and deciding, so no new orders go out.
            if (UpdateHoldOn() || UpdateRest())
            {
                return;
            }

            // The chase runs every frame between decisions, keeping the destination on a moving
            // enemy.
            if (chaseTarget != null)
            {
                UpdateChase();
            }

            if (time < nextDecisionTime)
            {
                return;
            }
            // Scheduled before Decide; UpdateChase may push it later again on contact.
            nextDecisionTime = time + Pick(setting.StateChangeInterval(level));
            Decide();
        }

        /// <summary>
        /// ホールド中なら続けるかを見て true を返す。ホールドしていなければ危険かどうかを時々調べ、危険ならホールドを始める。
        /// </summary>
        bool UpdateHoldOn()
        {
            if (isHoldingOn)
            {
                if (HoldOnPowerRate <= holdOnCancelRate)
                {
                    // Returning false lets the same frame go on to rest, chase and decide.
                    ReleaseHoldOn();
                    return false;
                }
                if (time >= nextDangerCheckTime)
                {
                    // While holding, danger is rechecked on the hold-specific interval; the hold
                    // continues only if an enemy is still close.
                    nextDangerCheckTime = time + Pick(setting.HoldOnDangerCheckInterval(level));
                    if (!IsInDanger())
                    {
                        ReleaseHoldOn();
                        return false;
                    }
                }
                return true;
            }

            if (time < nextDangerCheckTime)
            {
                return false;
            }
            nextDangerCheckTime = time + Pick(setting.DangerCheckInterval(level));

            // A hold needs at least HoldOnAllowHoldOnRate of hold power, so it does not start
            // nearly empty.
            if (IsInDanger() && HoldOnPowerRate >= setting.HoldOnAllowHoldOnRate)
            {
                isHoldingOn = true;
                holdOnCancelRate = Pick(setting.HoldOnCancelHoldOnRateRange(level));
                nextDangerCheckTime = time + Pick(setting.HoldOnDangerCheckInterval(level));
                // Dash is cleared first. CharacterModel checks the hold flag before its
                // destination, so the hold takes effect even with a destination still set.
                Model.SetDash(false);
                Model.SetHoldOn(true);
                return true;
            }
            return false;
        }

        void ReleaseHoldOn()
        {
            isHoldingOn = false;
            Model.SetHoldOn(false);
            nextDangerCheckTime = time + Pick(setting.DangerCheckInterval(level));
        }

        /// <summary>
        /// 休んでいる間は true。体力が RestCancelHealhRate まで戻ると休みをやめる。
        /// </summary>
        bool UpdateRest()
        {
            if (!isResting)
            {
                return false;
            }
            // Resting stays on until health reaches RestCancelHealhRate; Decide's Stop keeps the
            // body still meanwhile.
            if (HealthRate < setting.RestCancelHealhRate)
            {
                return true;
            }
            isResting = false;
            restRequiredRate = Pick(setting.RestRequiredHealhRateRange(level));
            return false;
        }

        /// <summary>
        /// 宝石を持っていて、DangerDistance 以内に敵がいる。
        /// </summary>
        bool IsInDanger()
        {
            if (!character.HasGem())
            {
                return false;
            }
            var position = character.transform.position;
            var dangerDistance = setting.DangerDistance;
            // Any stops at the first enemy within range.
            return situation
                .GetEnemies(x => Vector3.Distance(x.transform.position, position) <= dangerDistance)
                .Any();
        }

        /// <summary>
        /// 追いかけている敵キャラクターへ目的地を合わせ、近ければダッシュする。ぶつかったら少し離れる。
        /// </summary>
        void UpdateChase()
        {
            var offset = character.transform.position - chaseTarget.position;
            // Height is ignored, so only ground distance counts.
            offset.y = 0f;
            var distance = offset.magnitude;
            if (distance < ContactDistance)
            {
                // On contact the chase is dropped and the NPC steps back. The next decision is
                // delayed by a fresh interval so the retreat is not overridden at once.
                BackOff(chaseTarget.position, offset);
                nextDecisionTime = time + Pick(setting.StateChangeInterval(level));
                return;
            }
            Model.SetDestination(chaseTarget.position);
            // For example, with dashToEnemyDistance 4, a gap of 5 m runs and 3 m dashes.
            Model.SetDash(distance <= dashToEnemyDistance);
        }

        void BackOff(Vector3 from, Vector3 offset)
        {
            chaseTarget = null;
            // With no usable offset, the NPC retreats backwards from its facing. The point is 3 m
            // from the target, not from the NPC.
            var away = offset.sqrMagnitude > 0.0001f ? offset.normalized : -character.transform.forward;
            Model.SetDash(false);
            Model.MoveTo(from + away * BackOffDistance);
        }

        void Decide()
        {
            // Resting is checked before any target; Stop drops the destination so the body slows
            // to PostMove and then Idle.
            if (HealthRate < restRequiredRate)
            {
                isResting = true;
                chaseTarget = null;
                Model.SetDash(false);
                Model.Stop();
                return;
            }

            Character enemy;
            var target = ChooseTarget(out enemy);

            var offset = character.transform.position - target.position;
            offset.y = 0f;
            var distance = offset.magnitude;
            // Standing still by the target means reaching it changed nothing (or the contact began
            // before this target was chosen): step back and come again.
            if (distance < BackOffDistance && !Model.State.IsMoving())
            {
                // For example, standing 2 m from the ally base while carrying a gem backs off to 3
                // m and then returns on a later decision. With no enemies left, the same loop
                // repeats by the ally base.
                BackOff(target.position, offset);
                return;
            }

            // Only an enemy character is re-aimed every frame; a base target gets the single
            // MoveTo below.
            chaseTarget = enemy != null ? enemy.transform : null;
            // Dash is only used toward an enemy and only within dash range.
            Model.SetDash(enemy != null && distance <= dashToEnemyDistance);
            Model.MoveTo(target.position);
        }

        /// <summary>
        /// 向かう先を決める。敵キャラクターを追うときは enemy にそれを返す。
        /// </summary>
        Transform ChooseTarget(out Character enemy)
        {
            enemy = null;

            // 持っている宝石を自陣へ運ぶ
            if (character.HasGem())
            {
                return situation.AllyTeamBase.transform;
            }

            // 味方の宝石を持つ敵、次に敵の宝石を持つ敵を追いかける
            if (situation.AllyGemOwnerType == GemOwnerType.Enemy)
            {
                enemy = (Character)situation.AllyGem.Owner;
                return enemy.transform;
            }
            if (situation.EnemyGemOwnerType == GemOwnerType.Enemy)
            {
                enemy = (Character)situation.EnemyGem.Owner;
                return enemy.transform;
            }

            // 敵陣にある宝石を取りに行く
            if (situation.EnemyGemOwnerType == GemOwnerType.EnemyBase ||
                situation.AllyGemOwnerType == GemOwnerType.EnemyBase)
            {
                return situation.EnemyTeamBase.transform;
            }

            // 宝石はどちらも味方側: いちばん近い敵を追い払う。敵がいなければ自陣を守る
            var position = character.transform.position;
            // Nearest enemy by straight-line distance; FirstOrDefault gives null when there are
            // none.
            enemy = situation.GetEnemies()
                .OrderBy(x => Vector3.Distance(x.transform.position, position))
                .FirstOrDefault();
            return enemy != null ? enemy.transform : situation.AllyTeamBase.transform;
        }

        static float Pick(FloatRange range)
        {
            // The float overload of Random.Range can return either end of the range.
            return Random.Range(range.Min, range.Max);
        }
    }
}
