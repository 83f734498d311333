/*
 * Runs a three-page horizontally scrolling help screen: each mouse release moves one page toward
 * the drag, and while nothing is pressed the view eases to that page. The close button plays a
 * sound and raises Closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HelpView : MonoBehaviour
{
    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private RectTransform view;

    [SerializeField]
    private ScrollRect sr;

    [SerializeField]
    private GameObject[] page;

    private const float Size = 800;

    public event Action Closed = () => { };

    private int index;

    private const int PageMax = 3;

    void Start()
    {
        closeButton.onClick
            .AddListener(() =>
                {
                    Obtanix.SingletonBehaviour<GameManager>.Instance.PlayButtonSE(false);
                    Closed();
                });
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            page[index].SetActive(false);

            var position = -Size * index;

            // Example: on page 1 the target is -800; a view dragged to -900 moves to page 2, one
            // at -700 to page 0, and clamping keeps the index in 0..2.
            if (position > view.localPosition.x)
            {
                index++;
                if (index >= PageMax) index = PageMax -1;
            }
            else if (position < view.localPosition.x)
            {
                index--;
                if (index < 0) index = 0;
            }

            page[index].SetActive(true);


        }

        if (!Input.GetMouseButton(0))
        {
            // Easing waits until horizontal scroll speed falls under 200, then covers part of the
            // gap each frame and snaps once within 50 units.
            if (Mathf.Abs(sr.velocity.x) < 200)
            {
                var target = new Vector3(-Size * index, 0);

                view.localPosition = Vector3.Lerp(view.localPosition, target, Time.deltaTime * 20);

                if (Mathf.Abs(view.localPosition.x - target.x) < 50)
                {
                    view.localPosition = target;
                }
            }
        }
    }
}
