/*
 * Makes the three shop pages behave as tabs where only one is selected at a time. On start it
 * loads the normal and selected tab sprites and hooks each page's Tab button to pageClicked.
 * pageClicked resets the other pages and then highlights the chosen one. Each page object needs
 * children named Tab, Text and Panel, and only the selected page's Panel is left active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CompleteProject
{
	public class PageControl : MonoBehaviour {

		public GameObject adPage;
		public GameObject inkPage;
		public GameObject moneyPage;

		public const string PATH_DEFAULT_IMAGE = "Images/Interface/Shop/page_default";
		public const string PATH_SELECTED_IMAGE = "Images/Interface/Shop/page_selected";

	
		private Sprite selected;
		private Sprite normal;

		// Use this for initialization
		void Start () {

			// Start must load both sprites before any click, since the two page-styling methods
			// assign these fields.
			selected = UnityEngine.Resources.Load<Sprite>(PATH_SELECTED_IMAGE);
			normal = UnityEngine.Resources.Load<Sprite> (PATH_DEFAULT_IMAGE);

			Button adPageBtn = adPage.transform.Find("Tab").gameObject.GetComponent<Button>();
			adPageBtn.onClick.AddListener(delegate {
				this.pageClicked(adPage);
			});

			Button inkPageBtn = inkPage.transform.Find("Tab").gameObject.GetComponent<Button>();
			inkPageBtn.onClick.AddListener(delegate {
				this.pageClicked(inkPage);
			});

			Button moneyPageBtn = moneyPage.transform.Find("Tab").gameObject.GetComponent<Button>();
			moneyPageBtn.onClick.AddListener(delegate {
				this.pageClicked(moneyPage);
			});
		}

		/// <summary>
		/// When the argument is none of the three pages, all three are reset and the argument is
		/// still styled as selected.
		/// </summary>
		public void pageClicked(GameObject page)
		{
			if (page != adPage)
			{
				setDefaultPage(adPage);
			}
			if (page != moneyPage)
			{
				setDefaultPage(moneyPage);
			}
			if (page != inkPage)
			{
				setDefaultPage(inkPage);
			}
			setSelectedPage(page);
		}

		private void setDefaultPage(GameObject page)
		{
			RectTransform buttonRect = page.transform.Find("Tab").gameObject.GetComponent<RectTransform>();
			buttonRect.localScale = new Vector3(1F, 1F, 1F);
			Text text = page.transform.Find("Text").gameObject.GetComponent<Text>();
			text.fontStyle = FontStyle.Normal;
			Image image = page.transform.Find("Tab").gameObject.GetComponent<Image>();
			image.sprite = normal;
			page.transform.Find("Panel").gameObject.SetActive(false);
		}

		private void setSelectedPage(GameObject page)
		{
			RectTransform buttonRect = page.transform.Find("Tab").gameObject.GetComponent<RectTransform>();
			// Only the Y scale grows to 1.6, so the selected tab is taller than the others, which
			// setDefaultPage puts back to 1.
			buttonRect.localScale = new Vector3(1F, 1.6F, 1F);
			Text text = page.transform.Find("Text").gameObject.GetComponent<Text>();
			text.fontStyle = FontStyle.Bold;
			Image image = page.transform.Find("Tab").gameObject.GetComponent<Image>();
			image.sprite = selected;
			page.transform.Find("Panel").gameObject.SetActive(true);
		}


	}
}
