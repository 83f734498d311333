/*
 * Defines thirteen fixed species ids and a singleton that, on initialization, files each
 * inspector-set stat block, prefab and icon under its id's Value. It then derives an immutable
 * SpeciesVo per entry, so lookups by SpeciesId go through two dictionaries that share the same
 * keys. The object survives scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obtanix;
using UnityEngine;

namespace Fenroro
{
    /// <summary>
    /// Ids run 0 to 12 with no gaps; SpeciesContainer relies on them being distinct because
    /// Dictionary.Add rejects a repeated key.
    /// </summary>
    public static class SpeciesIds
    {
        public static readonly SpeciesId Frogger = new SpeciesId(0);
        public static readonly SpeciesId Mouse = new SpeciesId(1);
        public static readonly SpeciesId Tortoise = new SpeciesId(2);
        public static readonly SpeciesId Rabit = new SpeciesId(3);
        public static readonly SpeciesId Sheep = new SpeciesId(4);
        public static readonly SpeciesId TeddyBear = new SpeciesId(5);
        public static readonly SpeciesId BabyDragon = new SpeciesId(6);
        public static readonly SpeciesId Lumberjack3 = new SpeciesId(7);
        public static readonly SpeciesId Lumberjack2 = new SpeciesId(8);
        public static readonly SpeciesId Man = new SpeciesId(9);
        public static readonly SpeciesId Woman = new SpeciesId(10);
        public static readonly SpeciesId Boy = new SpeciesId(11);
        public static readonly SpeciesId Girl = new SpeciesId(12);

        private static SpeciesId[] array;

        /// <summary>
        /// Reflects over public static fields only, so the private cache is excluded; the array is
        /// built once and the same instance is returned every time, so changing an element changes
        /// what later callers see. Reflection does not promise declaration order.
        /// </summary>
        public static SpeciesId[] GetValues()
        {
            if (array == null)
            {
                array = typeof(SpeciesIds).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(x => x.GetValue(null)).Cast<SpeciesId>().ToArray();
            }
            
            return array;
        }
    }

    public class SpeciesContainer : SingletonBehaviour<SpeciesContainer>
	{
		[System.Serializable]
		private class SpeciesSetting
		{
			public int Stamina;
			public int Recovery;
			public int Speed;
			public int Power;
			public GameObject Prefab;
			public Sprite icon;
		}

		[SerializeField]
		SpeciesSetting frogger;

		[SerializeField]
		SpeciesSetting mouse;

		[SerializeField]
		SpeciesSetting tortoise;

		[SerializeField]
		SpeciesSetting rabit;

		[SerializeField]
		SpeciesSetting sheep;

		[SerializeField]
		SpeciesSetting teddyBear;

		[SerializeField]
		SpeciesSetting babyDragon;

		[SerializeField]
		SpeciesSetting lumberjack3;

		[SerializeField]
		SpeciesSetting lumberjack2;

		[SerializeField]
		SpeciesSetting man;

		[SerializeField]
		SpeciesSetting woman;

		[SerializeField]
		SpeciesSetting boy;

		[SerializeField]
		SpeciesSetting girl;

		/// <summary>
		/// Keyed by SpeciesId.Value and filled once in OnInitialize, so Count is 0 before that and
		/// 13 after.
		/// </summary>
		private readonly Dictionary<int, SpeciesSetting> settingDic = new Dictionary<int, SpeciesSetting>();
		private readonly Dictionary<int, SpeciesVo> vos = new Dictionary<int, SpeciesVo>();

		public int Count
		{
			get
			{
				return settingDic.Count;
			}
		}

		protected override void OnInitialize()
		{
			DontDestroyOnLoad(gameObject);

            settingDic.Add(SpeciesIds.Rabit.Value, rabit);
            settingDic.Add(SpeciesIds.Mouse.Value, mouse);
            settingDic.Add(SpeciesIds.Frogger.Value, frogger);
            settingDic.Add(SpeciesIds.Sheep.Value, sheep);
            settingDic.Add(SpeciesIds.Tortoise.Value, tortoise);
            settingDic.Add(SpeciesIds.TeddyBear.Value, teddyBear);
            settingDic.Add(SpeciesIds.BabyDragon.Value, babyDragon);
            settingDic.Add(SpeciesIds.Lumberjack3.Value, lumberjack3);
            settingDic.Add(SpeciesIds.Lumberjack2.Value, lumberjack2);
            settingDic.Add(SpeciesIds.Man.Value, man);
            settingDic.Add(SpeciesIds.Woman.Value, woman);
            settingDic.Add(SpeciesIds.Boy.Value, boy);
            settingDic.Add(SpeciesIds.Girl.Value, girl);

			// Copies the four stats out of each setting into a SpeciesVo under the same key, so
			// vos and settingDic end up with identical key sets.
			foreach (var kv in settingDic)
			{
				var s = kv.Value;
				vos.Add(kv.Key, new SpeciesVo(new SpeciesId(kv.Key), s.Stamina, s.Recovery, s.Speed, s.Power));
			}
		}

		/// <summary>
		/// An id not among the thirteen, such as new SpeciesId(13), throws KeyNotFoundException;
		/// the same holds for GetPrefab and GetIcon.
		/// </summary>
		public SpeciesVo GetSpeciesVo(SpeciesId id)
		{
			return vos[id.Value];
		}

		public GameObject GetPrefab(SpeciesId id)
		{
			return settingDic[id.Value].Prefab;
		}

		public Sprite GetIcon(SpeciesId id)
		{
			return settingDic[id.Value].icon;
		}
	}
}
