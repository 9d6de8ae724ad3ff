/*
 * Builds and scrolls a credits list, then returns to the menu. Awake reads Titles/titles.txt from
 * streaming assets and turns each "left: a, b" line into a copy of blockSource. A line whose left
 * part appears in customTags instead becomes a copy of the matching custom source. Awake then
 * hides the templates and scrolls to the top. Update scrolls down each frame and closes on any key
 * after two seconds, or at the bottom after one second. Close runs once and switches the game to
 * the Menu state.
 */
using System;
using Game.Managers.GameManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Helpers
{
    public class TitlePlayer : MonoBehaviour
    {
        public GameObject blockSource;
        public ScrollRect scrollRect;
        
        public float speed = 0.015f;
        public string nextScene = "mainmenu";

        public string[] customTags = Array.Empty<string>();
        public GameObject[] customSources = Array.Empty<GameObject>();

        private float runTimeout = 0.0f;
        private string filePath = "Titles/titles.txt";

        private GameManager _gameManager;
        [Inject]
        public void Construct(GameManager gameManager)
        {
            _gameManager = gameManager;
        }
        public void Awake() 
        { 
            #region FileOperations
            BetterStreamingAssets.Initialize();
            string[] lines = BetterStreamingAssets.ReadAllLines(filePath);

            foreach (string line in lines)
            {
                string iline = line.Trim();
                if (string.IsNullOrEmpty(iline)) continue;
                
                // Only the first two colon parts are used: "A: b: c" keeps "b" as the right part.
                string[] data = iline.Split(':');
                // A line with no colon gets an empty right part, so only its left text shows.
                if (data.Length == 1) data = new[] { data[0], "" };
                data[0] = data[0].Trim();
                data[1] = data[1].Trim();

                if (Array.IndexOf(customTags, data[0]) < 0)
                {
                    GameObject elem = Instantiate(this.blockSource);

                    // Copies are parented under the template's parent, so they join the same
                    // layout as the template that is hidden later.
                    elem.transform.GetComponent<RectTransform>().SetParent(blockSource.transform.parent.GetComponent<RectTransform>());

                    elem.transform.Find("Left").GetComponent<Text>().text = data[0];

                    // Comma-separated entries go on separate lines, so "Art: a, b" shows a and b
                    // stacked on the right.
                    string[] right = data[1].Split(',');

                    for (int i = 0; i < right.Length; i++)
                        right[i] = right[i].Trim();

                    elem.transform.Find("Right").GetComponent<Text>().text = string.Join("\n", right);

                    // When the right text is empty, the Right child is hidden and the row shows
                    // only its left part.
                    if (elem.transform.Find("Right").GetComponent<Text>().text.Length == 0) elem.transform.Find("Right").gameObject.SetActive(false);
                }
                else
                {
                    // customTags and customSources are paired by index, so the two arrays must
                    // stay aligned.
                    int index = Array.IndexOf(customTags, data[0]);

                    GameObject customElem = Instantiate(customSources[index]);

                    customElem.transform.GetComponent<RectTransform>().SetParent(customSources[index].transform.parent.GetComponent<RectTransform>());
                }
            }
            #endregion

            this.blockSource.SetActive(false);

            for (int i = 0; i < customSources.Length; i++) 
            {
                customSources[i].SetActive(false);
            }

            this.scrollRect.verticalNormalizedPosition = 1;
        }

        public void Update()
        {
            this.runTimeout += Time.deltaTime;

            if (Input.anyKeyDown && runTimeout > 2.0f)
            {
                Close();
            }

            if (this.scrollRect.verticalNormalizedPosition > 0)
            {
                // The position runs from 1 at the top to 0 at the bottom; at speed 0.015, a full
                // scroll takes about 67 seconds whatever the content height.
                this.scrollRect.verticalNormalizedPosition -= (Time.deltaTime * this.speed);
            }

            if (this.scrollRect.verticalNormalizedPosition <= 0 && this.runTimeout > 1.0f)
            {
                Close();
            }
        }

        public void Close()
        {
            // This check means the menu switch happens once, even if both close conditions in
            // Update are met in the same frame.
            if (enabled == true)
            {
                enabled = false;
                _gameManager.ChangeState(GameState.Menu);
            }
        }
    }
}
