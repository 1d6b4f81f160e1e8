using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Builds the credits list from localized lines, scrolls it upward, and returns to the title screen
/// once the end has been on screen for a second.
/// </summary>
public class CreditsUI : MonoBehaviour {

	// Number of lines in the file. We could read this in, but there wasn't enough demand or enough beer to tackle this
	const int NUM_LINES = 91;

	// Container where the lines are added
	public RectTransform creditsContainer;

	// Prefab
	public Text textPrefab;

	// Color for bold lines
	public Color boldColor;

	// Timers
	private float _reachedBottomTimer;
	private float _lastInputTimer = 0.5f;

	/////////////////// MonoBehaviour

	public void Awake()
	{
		// Lines are keyed from 1 to NUM_LINES inclusive, so a line with key "Credits.Line" + i
		// must exist for every i in that range.
		for( int i = 1; i < NUM_LINES + 1; i++ )
		{
			Text newText = Instantiate( textPrefab );

			// Localize
			bool bold = false;
			// Bold line?
			if (GM.L.HasString("Credits.Line" + i + "b"))
			{
				// A "b" key for the same number takes priority and marks the line as bold; the
				// plain key is not read in that case.
				newText.text = GM.L._("Credits.Line" + i + "b");
				bold = true;
			}
			else {
				newText.text = GM.L._("Credits.Line" + i);
			}

			// Put in the container
			newText.rectTransform.SetParent(creditsContainer, false);

			// First is title
			if (i == 1) {
				newText.text = string.Format("-- {0} --", newText.text);
			}

			// Bold
			if (bold) {
				newText.color = boldColor;
			}

			// Logo?
			if (i >= NUM_LINES - 1)
			{
				// The last two lines get double the minimum height and rich text; the prefab must
				// carry a LayoutElement or this throws.
				LayoutElement overrideLayoutSize = newText.gameObject.GetComponent<LayoutElement>();
				overrideLayoutSize.minHeight = overrideLayoutSize.minHeight * 2f;
				newText.supportRichText = true;
			}
		}

		// Localize all the text
		gameObject.AddComponent<LocalizeTextFont>();
	}

	/// <summary>
	/// Waits one frame so the layout group has measured its children, then sizes the container to
	/// that height plus 800 of padding.
	/// </summary>
	public IEnumerator Start () {

		// Update size
		yield return 0;
		VerticalLayoutGroup vert = creditsContainer.GetComponent<VerticalLayoutGroup>();
		creditsContainer.sizeDelta = new Vector2(creditsContainer.sizeDelta.x, vert.minHeight + 800);
	}

	public void Update()
	{
		// Exit on ESC
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackToTitle();
		}

		// Holding the mouse button pauses scrolling; after release the credits stay still for a
		// second before moving again.
		if (Input.GetMouseButton(0))
		{
			_lastInputTimer = 1f;
		}
		else {
			_lastInputTimer -= Time.deltaTime;
		}

		// Only scroll if the button has not been held for a while
		if (_lastInputTimer <= 0f) {
		
			// Move up
			creditsContainer.anchoredPosition += Vector2.up * Time.deltaTime * 200f;

			// Reached bottom, after a second return
			if (creditsContainer.anchoredPosition.y > creditsContainer.sizeDelta.y - 1556f)
			{
				// The bottom threshold is the container height minus 1556, so scrolling ends
				// before the container leaves the screen.
				_reachedBottomTimer -= Time.deltaTime;
				if (_reachedBottomTimer <= 0f) {
					BackToTitle();
				}
			}
			else {
				_reachedBottomTimer = 1f;
			}
		}
		else {
			_reachedBottomTimer = 1f;
		}
	}

	public void BackToTitle()
	{
		Application.LoadLevel("Title");
	}
}
