/*
 * Places a label on a battle tile that shows its move cost in AP, a free move, or why the move is
 * refused. The object starts hidden and appears only while showMoveCost is in effect, until
 * hideMoveCost runs.
 */
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Handles the battlemoveui's behaviour.
/// Place this on the battlemoveui gameobject.
/// </summary>

public class BattleMoveUI : MonoBehaviour
{
    public Text moveCostText;

    public enum Status
    {
        Valid,
        NoAP,
        NoPath
    }

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void showMoveCost(BattleTile tile, Status status)
    {
        transform.position = tile.transform.position;

        if (status == Status.Valid)
        {
            // A cost of zero or less shows the free-move text instead of "cost 0".
            if (tile.moveCost > 0)
                moveCostText.text = GM.L._("Battle.APCost") + tile.moveCost.ToString();
            else
                moveCostText.text = GM.L._("Battle.FreeMove");
        }
        else
        {
            // Any status other than Valid or NoAP falls through to the NoPath text.
            if (status == Status.NoAP)
                moveCostText.text = GM.L._("Battle.NoAP");
            else
                moveCostText.text = GM.L._("Battle.NoPath");
        }

        gameObject.SetActive(true);
    }

    public void hideMoveCost()
    {
        gameObject.SetActive(false);
    }
}
