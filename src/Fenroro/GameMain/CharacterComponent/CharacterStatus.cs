using UnityEngine;

namespace Fenroro.GameMain.CharacterComponent
{
    /// <summary>
    /// キャラクターの体力とホールド値。
    /// 体力は走り・ダッシュで減り、止まっている間に回復する。ホールド値はホールド中に減り、それ以外で回復する。
    /// 上限は種族の Stamina、回復の速さは種族の Recovery で変わる (どちらも 50 で設定値どおり)。
    /// </summary>
    public class CharacterStatus : ICharacterStatus
    {
        /// <summary>
        /// Caps at Stamina 50. With the default rates a full bar lasts 10 s of running, 5 s of
        /// dashing, and refills in 10 s of standing.
        /// </summary>
        const float BaseMaxHealth = 1000f;

        /// <summary>
        /// With the default rates a full bar lasts 3 s of holding on and refills in 3 s.
        /// </summary>
        const float BaseMaxHoldOnPower = 300f;

        readonly GameMainSetting.CharacterSetting setting;

        /// <summary>
        /// Recovery 50 gives 1, Recovery 100 gives 1.5, Recovery 0 gives 0.5.
        /// </summary>
        readonly float recoveryRate;

        public CharacterStatus(SpeciesVo species, GameMainSetting.CharacterSetting setting)
        {
            this.setting = setting;

            // Stamina 50 gives the base caps, Stamina 100 one and a half times them.
            var staminaRate = (50f + species.Stamina) / 100f;
            recoveryRate = (50f + species.Recovery) / 100f;

            MaxHealth = BaseMaxHealth * staminaRate;
            MaxHoldOnPower = BaseMaxHoldOnPower * staminaRate;
            Health = MaxHealth;
            HoldOnPower = MaxHoldOnPower;
        }

        public float Health { get; private set; }

        public float HoldOnPower { get; private set; }

        public float MaxHealth { get; private set; }

        public float MaxHoldOnPower { get; private set; }

        /// <summary>
        /// その状態で deltaTime 秒過ごした分だけ増減する。
        /// Walk, PreMove and PostMove neither use nor restore health.
        /// </summary>
        public void Update(CharacterModelStateId state, float deltaTime)
        {
            var health = Health;
            if (state == CharacterModelStateId.Run)
            {
                health -= setting.HealthConsumeSpeedOnRun * deltaTime;
            }
            else if (state == CharacterModelStateId.Dash)
            {
                health -= setting.HealthConsumeSpeedOnDash * deltaTime;
            }
            else if (!state.IsMoving())
            {
                health += setting.HealthRecoverySpeed * recoveryRate * deltaTime;
            }
            Health = Mathf.Clamp(health, 0f, MaxHealth);

            var holdOnPower = HoldOnPower;
            if (state == CharacterModelStateId.HoldOn)
            {
                holdOnPower -= setting.HoldOnConsumeSpeed * deltaTime;
            }
            else
            {
                holdOnPower += setting.HoldOnRecoverySpeed * recoveryRate * deltaTime;
            }
            HoldOnPower = Mathf.Clamp(holdOnPower, 0f, MaxHoldOnPower);
        }
    }
}
