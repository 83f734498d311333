/*
 * Turns the inspector-filled characters array into stat records once on awake, then serves stats
 * and prefabs by array index, so every getter's id must lie between 0 and Count - 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Obtanix;


public class CharacterContainer : SingletonBehaviour<CharacterContainer>
{
	[SerializeField]
	CharacterSetting[] characters;

	
	private readonly List<SpeciesVo> charInfos = new List<SpeciesVo>();

	public int Count
	{
		get
		{
			return characters.Length;
		}
	}
	
	protected override void OnAwake()
	{
		foreach (var c in characters)
		{
			// Every record gets SpeciesId 0; only its position in the list ties it to the matching
			// characters entry.
			charInfos.Add(new SpeciesVo(new SpeciesId(0), c.Stamina, c.Recovery, c.Speed, c.Power));
		}
	}
	
	public SpeciesVo GetCharacterInfo(int id)
	{
		return charInfos[id];
	}
	
	public GameObject GetPrefab(int id)
	{
		return characters[id].Prefab;
	}
    
    public GameObject GetModelPrefab(int id)
	{
		return characters[id].ModelPrefab;
	}

	[System.Serializable]
	private class CharacterSetting
	{
		public int Stamina;
		public int Recovery;
		public int Speed;
		public int Power;
		public GameObject Prefab;
		public GameObject ModelPrefab;
	}
}
