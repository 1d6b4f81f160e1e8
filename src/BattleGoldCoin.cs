using DG.Tweening;
using UnityEngine;

public class BattleGoldCoin : MonoBehaviour
{
    public void Spawn (int value)
    {
        var dest = StatusUI.I.goldIconWorldPos;
        StatusUI.I.ShowGoldUI(1f);
            
        Vector3[] path =
        {
            transform.position + new Vector3(UnityEngine.Random.Range(-1f,-2f),UnityEngine.Random.Range(1f,2f),0),        // this creates a nice 'drag down' motion
            dest + new Vector3(UnityEngine.Random.Range(1f,2f),UnityEngine.Random.Range(-1f,-2f),0),        // this creates a nice 'drag down' motion
            dest
        };
        path[1].z = path[0].z;    // don't arc along z
        path[2].z = path[0].z;    // don't arc along z

        // Gold is credited only when a coin lands, so the total rises one coin at a time over
        // roughly 1.8s.
        transform.DOPath(path, 1, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(() =>
        {
            GM.SG.gold += value;
            StatusUI.I.UpdateGold(/*tell shopkeeper*/true);
            gameObject.SetActive(false);
        });
            
    }
}
