/*
 * Builds the list of goal entries for the player's current rank inside objectiveContainer, one
 * goalPrefab instance per goal showing its description and a done marker. PopulateObjectives runs
 * on every enable and shows each goal's achieved state, while RemoveOldAnimateNewObjectives
 * rebuilds the list with every marker cleared and fires each entry's AddObjective animation
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveWindowScript : MonoBehaviour
{
    public GameObject objectiveContainer;
    public Animator objectiveRewardAnim;
    [SerializeField] Text rewardText;
    [SerializeField] Image rewardSprite;
    [SerializeField] GameObject tapToContinueBtn;
    [SerializeField] GameObject goalPrefab;
    [SerializeField] Text rankText;
    [SerializeField] public GameObject hintText;
    RankScript rs;
    PlayerScript ps;
    private void OnEnable()
    {
        rs = RankScript.instance;
        ps = PlayerScript.instance;
        PopulateObjectives();
    }
    public void ContinueBtn(bool state)
    {
        tapToContinueBtn.SetActive(state);
    }
    public void SetRewardAnim(string _text, Sprite rewardImg)
    {
        rewardText.text = _text;
        rewardSprite.sprite = rewardImg;
        rewardSprite.SetNativeSize();
    }
    public void PopulateObjectives()
    {
        StartCoroutine(PopulateObjectivesRoutine());
    }
    IEnumerator PopulateObjectivesRoutine()
    {
        // Reloads the singletons in case this runs before OnEnable has cached them.
        if (ps == null || rs == null)
        {
            rs = RankScript.instance;
            ps = PlayerScript.instance;
        }
        if (objectiveContainer.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // loop runs.
            for (int i = 0; i < objectiveContainer.transform.childCount; i++)
            {
                Destroy(objectiveContainer.transform.GetChild(i).gameObject);
            }
        }
        // Waiting one frame lets the old entries actually be removed before new ones are added.
        yield return null;
        rankText.text = "Rank " + ps.playerData.rank.ToString();
        // Ranks are numbered from 1 while the list is indexed from 0, so rank 1 reads ranks[0].
        foreach (Goal g in rs.ranks[ps.playerData.rank - 1].goals)
        {
            Debug.Log("Rank Goal Created");
            GameObject go = Instantiate(goalPrefab);
            go.transform.SetParent(objectiveContainer.transform);
            go.GetComponentInChildren<Text>().text = g.GetDescription();
            // The marker is looked up as a child named IsDone under the prefab's first child.
            GameObject isDone = go.transform.GetChild(0).Find("IsDone").gameObject;
            isDone.SetActive(g.IsAchieved());
        }
    }
    public void RemoveOldAnimateNewObjectives()
    {
        if (ps == null || rs == null)
        {
            rs = RankScript.instance;
            ps = PlayerScript.instance;
        }
        if (objectiveContainer.transform.childCount > 0)
        {
            for (int i = 0; i < objectiveContainer.transform.childCount; i++)
            {
                Destroy(objectiveContainer.transform.GetChild(i).gameObject);
            }
        }
        // No frame is waited here, so the old entries are still children until the end of this
        // frame.
        rankText.text = "Rank " + ps.playerData.rank.ToString();
        foreach (Goal g in rs.ranks[ps.playerData.rank - 1].goals)
        {
            Debug.Log("Rank Goal Created");
            GameObject go = Instantiate(goalPrefab);
            go.transform.SetParent(objectiveContainer.transform);
            go.GetComponentInChildren<Text>().text = g.GetDescription();
            GameObject isDone = go.transform.GetChild(0).Find("IsDone").gameObject;
            // Every marker starts off here, whether or not the goal is achieved.
            isDone.SetActive(false);
            go.GetComponent<Animator>().SetTrigger("AddObjective");
        }
    }
}
