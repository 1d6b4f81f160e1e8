using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title screen's way into the voyage: a button for each board, open once the board is
/// unlocked and marked once it is completed.
/// </summary>
public class TitleUI : MonoBehaviour {

	// Prefab
	public Button boardButtonPrefab;

	// The column of board buttons
	public VerticalLayoutGroup boardButtons;

	public void Start()
	{
		for (int i = 0; i < GM.NUM_BOARDS; i++) {

			// Local copy for the closure
			int boardId = i;

			Button boardButton = Instantiate( boardButtonPrefab );
			boardButton.name = GM.BOARDS[boardId];
			boardButton.GetComponentInChildren<Text>().text = GM.L._("Board." + GM.BOARDS[boardId]);
			boardButton.transform.Find("Completed").gameObject.SetActive(GM.SG.BoardCompleted(boardId));
			boardButton.interactable = GM.SG.BoardUnlocked(boardId);
			boardButton.transform.SetParent(boardButtons.transform, false);
			boardButton.onClick.AddListener(delegate() {

				BoardClick(boardId);

			});
		}
	}

	/// <summary>
	/// The saved board goes on where the save left it; another board starts from its beginning.
	/// </summary>
	public void BoardClick(int boardId)
	{
		if (boardId != GM.SG.mapBoard) {
			GM.SG.mapBoard = boardId;
			GM.SG.ResetBoard();
		}
		GM.AM.LoadLevel("Map");
	}
}
