/*
 * Awake makes the first instance the persistent, hidden Instance; later instances stay active and
 * start themselves in Start. LoadStart resets the bars, mask and dots, then runs one coroutine in
 * three phases. The first phase animates while loading, the second is a fast finish that shrinks
 * the mask to zero, and the third is a final wait before deactivating the object.
 */
using System.Collections;
using Fenroro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Looping loading animation: two bars scroll continuously while a mask shrinks. It finishes once
/// isLoading is false (LoadEnd), then hides.
/// The first view (the Initialize scene's) is the overlay kept across scenes, started and ended by
/// the scenes through Instance; a later view (the Connecting scene's) plays from its Start until
/// its scene goes.
/// </summary>
public class NowLoading : MonoBehaviour
{
    public static NowLoading Instance { get; private set; }

    /// <summary>
    /// Bar width in local units. The two bars sit one width apart and wrap by twice this width
    /// (552) to loop without a gap.
    /// </summary>
    const float size = 276f;

    [SerializeField] GameObject bar1;
    [SerializeField] GameObject bar2;
    [SerializeField] GameObject mask;
    [SerializeField] GameObject[] dot;

    [SerializeField] UnityEngine.UI.Text textE;

    bool isLoading;


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Hidden until a scene calls LoadStart.
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
        if (Instance != this)
        {
            LoadStart();
        }
    }

    public void SetTextE(string text)
    {
        textE.text = text;
    }

    void Init()
    {
        bar1.transform.localPosition = Vector3.zero;
        bar2.transform.localPosition = new Vector3(-size, 0);
        mask.transform.localScale = new Vector3(1, 1, 1);

        dot[0].SetActive(false);
        dot[1].SetActive(false);
        dot[2].SetActive(false);
    }

    //ロード開始
    public void LoadStart()
    {
        isLoading = true;
        gameObject.SetActive(true);
        Init();
        StartCoroutine(Loading());
    }

    //ロード完了:アニメーションを終えて非表示にします。
    public void LoadEnd()
    {
        isLoading = false;
    }

    IEnumerator Loading()
    {
        float progress = 0f;

        int index = 0;
        // Starting at 0.9 makes the first dot tick happen on the first frame.
        float timer = 0.9f;

        float timeout = 0;
        // Runs until LoadEnd sets isLoading false.
        while (isLoading)
        {
            timeout += Time.deltaTime;



            // 定常移動：バーは止まらずに移動し続ける演出用。
            float speed = 300.0f * Time.deltaTime;
            bar1.transform.localPosition += new Vector3(speed, 0f);
            if (bar1.transform.localPosition.x >= size)
            {
                bar1.transform.localPosition -= new Vector3(552f, 0);
            }
            bar2.transform.localPosition += new Vector3(speed, 0f);
            if (bar2.transform.localPosition.x >= size)
            {
                bar2.transform.localPosition -= new Vector3(552f, 0);
            }



            // ステータス表示バーの移動(アニメーション)。
            progress += Time.deltaTime / 5f;
            // Capped at 0.95 so the mask never fully closes while loading. Growing by a fifth per
            // second, progress reaches the cap after 4.75 seconds.
            if (progress > 0.95f)
            {
                progress = 0.95f;
            }
            mask.transform.localScale = new Vector3(1 - progress, 1, 1);


            timer += Time.deltaTime;
            // The dots cycle in four ticks about 0.1 s apart: show dot 0, 1 and 2, then hide all.
            // Setting index to -1 lets the increment below restart it at 0.
            if (timer > 0.1f)
            {
                timer = 0;
                if (index >= 3)
                {
                    index = -1;

                    dot[0].SetActive(false);
                    dot[1].SetActive(false);
                    dot[2].SetActive(false);
                }
                else
                {
                    dot[index].SetActive(true);
                }

                index++;
            }

            yield return new WaitForEndOfFrame();
        }


        // Finishing phase: bars speed up to 500 units per second and progress grows by five per
        // second. From the 0.95 cap it reaches 1 in about 0.01 s; from 0.2 it takes 0.16 s.
        while (progress < 1f)
        {
            // 定常移動：バーは止まらずに移動し続ける演出用。
            float speed = 500.0f * Time.deltaTime;
            bar1.transform.localPosition += new Vector3(speed, 0f);
            if (bar1.transform.localPosition.x >= size)
            {
                bar1.transform.localPosition -= new Vector3(552f, 0);
            }
            bar2.transform.localPosition += new Vector3(speed, 0f);
            if (bar2.transform.localPosition.x >= size)
            {
                bar2.transform.localPosition -= new Vector3(552f, 0);
            }

            // ステータス表示バーの移動(アニメーション)。
            progress += Time.deltaTime * 5f;
            if (progress > 1f)
            {
                progress = 1f;
            }
            mask.transform.localScale = new Vector3(1 - progress, 1, 1);

            yield return new WaitForEndOfFrame();
        }


        // If LoadStart set the flag again during the finish, hiding waits for the next LoadEnd.
        while (isLoading)
        {
            yield return null;
        }

        gameObject.SetActive(false);

        yield break;
    }
}
