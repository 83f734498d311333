/*
 * Each icon eases its button sideways every frame toward an open or closed x position. The open
 * state is one static toggle shared by all icons, so a click on any icon opens or closes them all.
 * The name text shows only once the button has settled open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain
{
	public class CharacterIcon : MonoBehaviour
	{
		[SerializeField]
		private Image image;

		[SerializeField]
		private Text text;

		[SerializeField]
		private Button openButton;

		public static bool isOn = false;

		private TeamId teamId;

		public void Initialize(Character character, Sprite sprite, TeamId teamId)
		{
			text.text = character.PlayerName;
			image.sprite = sprite;
			openButton.onClick.AddListener(() =>
			{
				isOn = !isOn;
			});
			this.teamId = teamId;
		}

		private void Update()
		{
			// The open target is 0. The closed target is 140 units away: -140 for the local
			// player's team and +140 for the others, so a closed ally icon heads to -140.
			var toX = isOn ? 0f : 140f * ((teamId == CharacterManager.Instance.Player.TeamId) ? -1 : 1);
			// Each frame covers deltaTime*10 of the remaining gap (about a sixth at 60 fps),
			// easing in without ever landing exactly on toX.
			var newX = Mathf.Lerp(openButton.transform.localPosition.x, toX, Time.deltaTime * 10f);
			openButton.transform.localPosition = new Vector3(newX, 0, 0);

			// The text stays hidden while the icon is closed or still more than 1 unit from its
			// target, so the name appears only after the slide finishes.
			if (!isOn || Mathf.Abs(toX - openButton.transform.localPosition.x) > 1f)
			{
				text.gameObject.SetActive(false);
			}
			else
			{
				text.gameObject.SetActive(true);
			}
		}
	}
}
