/*
 * Player holds one leaderboard entry's position, nick, score, picture and stats, and forwards to
 * an attached PlayerProfilePanel to show them. The panel builds one popup from the PlayerProfile
 * prefab under PanelRating at Start and hides it; showPlayerInfo fills the header, stat rows and
 * icon and scrolls to the top, and hide deactivates it. PlayerStat is a name and value pair drawn
 * as one row. Failures are logged rather than thrown.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Resources.Scripts.Utils;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Resources.Scripts.GameObjects.Rating {
	public class Player {
		private readonly List<PlayerStat> stats;

		public Player(int position, string nick, int score, string picture, List<PlayerStat> stats) {
			// The list is stored as given, not copied, and Stats returns that same list.
			this.stats = stats;
			Position = position;
			Nick = nick;
			Picture = picture;
			Score = score;
		}

		public void showProfile() {
			// Does nothing until a panel is assigned to ProfilePanel.
			if (ProfilePanel != null) {
				ProfilePanel.showPlayerInfo(Nick, Picture, Stats);
			}
		}

		public PlayerProfilePanel ProfilePanel { get; set; }

		public int Position { get; set; }

		public string Nick { get; set; }

		public string Picture { get; set; }

		public int Score { get; set; }

		public List<PlayerStat> Stats {
			get { return stats; }
		}
	}

	public class PlayerProfilePanel : MonoBehaviour {

		/// <summary>
		/// Static, so every PlayerProfilePanel shares one popup; each Start instantiates a new
		/// prefab and replaces the reference without destroying the previous one.
		/// </summary>
		private static GameObject instance;

		private void Start() {
			try {
				instance = Object.Instantiate(UnityEngine.Resources.Load("Prefabs/PlayerProfile"), Vector3.zero, Quaternion.identity) as GameObject;
				GameObject ratingPanel = GameObject.Find("PanelRating");
				if (ratingPanel == null) {
					// The prefab is already instantiated at this point, so on a missing
					// PanelRating it stays unparented while the error is logged.
					throw new System.Exception("Not found PanelRating object to show rating!");
				}
				instance.transform.SetParent(ratingPanel.transform);
				RectTransform t = instance.GetComponent<RectTransform>();
				t.anchoredPosition3D = Vector3.zero;
				t.localScale = Vector3.one;
				// Zero offsets make the popup's edges coincide with its anchors.
				t.offsetMin = Vector2.zero;
				t.offsetMax = Vector2.zero;
				instance.SetActive(false);
			} catch (System.Exception ex) {
				SimpleLogger.Error(ex.Message);
			}
		}

		public void showPlayerInfo(string name, string icon, List<PlayerStat> stats) {
			try {
				// The popup is activated before filling, so a failure part-way is logged and
				// leaves it visible with partial content; a null instance, when Start failed or
				// has not run, is likewise only logged.
				instance.SetActive(true);
				setHeader(name);
				setStats(stats);
				setPlayerIcon(icon);
				normalizeScroll();
			} catch (System.Exception ex) {
				SimpleLogger.Error(ex.Message);
			}
		}

		public void hide() {
			try {
				instance.SetActive(false);
			} catch (System.Exception ex) {
				SimpleLogger.Error("Error during hiding profile panel.", ex);
			}
		}

		private void setHeader(string name) {
			Text headerText = instance.transform.Find("Header/Text").gameObject.GetComponent<Text>();
			headerText.text = "Профиль игрока: " + name;
		}

		private void setPlayerIcon(string name) {
			Sprite icon = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + name);
			// Resources.Load returns null for a missing sprite, which triggers the fallback icon.
			if (icon == null) { // icons still not downloaded or server error
				icon = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + "61"); // empty icon
			}
			Image image = instance.transform.Find("Image/Icon").gameObject.GetComponent<Image>();
			image.sprite = icon;
		}

		/**
		 * Normalize scroll position to vertical top.
		 */
		private void normalizeScroll() {
			ScrollRect scrollRect = instance.transform.Find("Panel").gameObject.GetComponent<ScrollRect>();
			scrollRect.verticalNormalizedPosition = 1.0f;
		}

		private void setStats(List<PlayerStat> stats) {
			Transform root = instance.transform.Find("Panel/PlayersParent");
			foreach (Transform child in root.transform) {
				// Destroy takes effect at the end of the frame, so old rows still exist while new
				// ones are added; a null stats list leaves the rows cleared.
				Destroy(child.gameObject);
			}
			if (stats != null) {
				foreach (PlayerStat stat in stats) {
					// Each stat gets its own row prefab, reset to the parent's origin and unit
					// scale after SetParent.
					GameObject statRow = Object.Instantiate(UnityEngine.Resources.Load("Prefabs/PlayerStat"), Vector3.zero, Quaternion.identity) as GameObject;
					statRow.transform.SetParent(root.transform);
					RectTransform t = statRow.GetComponent<RectTransform>();
					t.anchoredPosition3D = Vector3.zero;
					t.localScale = Vector3.one;
					Text nameText = statRow.transform.Find("Name").gameObject.GetComponent<Text>();
					nameText.text = stat.name;
					Text valueText = statRow.transform.Find("Value").gameObject.GetComponent<Text>();
					valueText.text = stat.value;
				}
			}
		}
	}

	public struct PlayerStat {
		public string name;
		public string value;

		public PlayerStat(string name, string value) {
			this.name = name;
			this.value = value;
		}
	}
}
