/*
 * Ranking screen: Start fetches the player's own ranking and the overall ranking as two
 * coroutine-based observables, each filling its dictionary and raising a flag. Update waits until
 * both flags are set, then swaps the waiting message for the ranking panel and, once, fills the
 * own-rank texts and 50 rows. Each row is an array of strings looked up by its 0-based rank
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtanix;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UniRx;

public class ShowRanking : MonoBehaviour {
    public GameObject Message;
    public GameObject RankingInfo;
    [SerializeField]
    private Transform Content;
    public Text MyRank;
    public Text MyScore;
    public Text MyGoal;
    private int numRanking;
    public GameObject[] Record;
    bool isLoadedRanking = false;
    bool isLoadedMyRank = false;
    bool isInit = false;
    private GameManager gmanager;

    Dictionary<int, string[]> _myRecord = new Dictionary<int, string[]>();
    Dictionary<int, string[]> _record = new Dictionary<int, string[]>();

    void Awake()
    {
        if (!GameManager.HasInstance)
        {
            SceneManager.LoadScene("Initialize");
        }
        else {
            gmanager = GameManager.Instance;
            CommonText.ShowMessage(Message.transform.FindChild("Text").gameObject, TextID.WAITING);
        }
    }

    void Start()
    {
        Observable.FromCoroutine<Dictionary<int, string[]> >((observer) =>
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;
            return PhpFunctions.wwwMyRanking(deviceID, observer);
        })
        .Subscribe(value =>
        {
            foreach (var v in value)
            {
                _myRecord.Add(v.Key, v.Value);
            }
            isLoadedMyRank = true;
        });

        Observable.FromCoroutine<Dictionary<int, string[]> >((observer) =>
        {
            return PhpFunctions.wwwGetRanking(observer);
        })
        .Subscribe(value =>
        {
            foreach (var v in value)
            {
                _record.Add(v.Key, v.Value);
            }
            isLoadedRanking = true;
        });
    }

    void Update()
    {
        // The two requests may finish in either order; nothing is drawn until both have.
        if (!(isLoadedRanking && isLoadedMyRank))
        {
            return;
        }

        RankingInfo.SetActive(true);
        Message.SetActive(false);

        // The panel switch repeats each frame, but isInit keeps the rows from being built more
        // than once.
        if (!isInit)
        {
            NowLoading.Instance.LoadEnd();
            // With no own record, a three-slot array of nulls leaves the texts blank.
            SetMyRank(_myRecord.Count > 0 ? _myRecord[0] : new string[3]);
            for (int i = 0; i < 50; i++)
            {
                // Rows past the received count are still created, from five-slot null arrays, so
                // 50 rows always appear.
                SetRecord(i, i < _record.Count ? _record[i] : new string[5]);
            }
            isInit = true;
        }
    }

    void SetMyRank(string[] data)
    {
        Debug.Log(data[0]);
        MyRank.text = data[0];
        MyScore.text = data[1];
        MyGoal.text = data[2];
    }

    void SetRecord(int i, string[] data)
    {
        GameObject obj = null;
        // The first three ranks use the Record[0] template, the rest Record[1].
        if (i < 3)
        {
            obj = GameObject.Instantiate(Record[0]);
        }
        else
        {
            obj = GameObject.Instantiate(Record[1]);
        }

        // false keeps the row's local layout instead of its world position under Content.
        obj.transform.SetParent(Content, false);
        obj.SetActive(true);
             
        obj.transform.FindChild("Rank").GetComponent<Text>().text = (i + 1).ToString();
        // Row arrays hold region at 0, name at 2, score at 3 and goal at 4; slot 1 is not shown.
        obj.transform.FindChild("PName").GetComponent<Text>().text = data[2];
        obj.transform.FindChild("Region").GetComponent<Text>().text = data[0];
        obj.transform.FindChild("Score").GetComponent<Text>().text = data[3];
        obj.transform.FindChild("Goal").GetComponent<Text>().text = data[4];
    }

    public void Back()
    {
        GameManager.Instance.PlayButtonSE(false);
        Debug.Log("back!!");
        SceneManager.LoadScene("MainMenu");
    }
}
