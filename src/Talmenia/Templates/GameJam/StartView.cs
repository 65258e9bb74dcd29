/*
 * Builds the title screen once in Start. It has menu buttons for start or continue, new game,
 * level select and quit, plus a level-select panel with one toggle per level. The two panels swap
 * inside a fade-out callback, which also moves the title and then fades back in. The toggles share
 * one ToggleGroup, and turning one on stores its 1-based level number in selectedLevel, which the
 * enter button passes to LoadLevel. A static flag skips the scene fade the first time this view
 * starts and plays it on every later start.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace Talmenia.Templates.GameJam
{
    public class StartView : MonoBehaviour
    {

        [SerializeField]
        float timeSelectColorChange = 0.1f;

        GameObject goMenu;
        GameObject goLevelSelect;
        GameObject goAbout;

        Transform transTitle;

        [SerializeField]
        AudioClip startBgm;

        [SerializeField]
        GameObject prefabLevelSelect;
        Transform transfSelections;

        List<Toggle> levelSelections = new List<Toggle>();

        ToggleGroup groupToggle;

        ///<summary>
        ///选中的关卡
        ///</summary>
        int selectedLevel;

        ///<summary>
        ///是否已启动过游戏，用来防止在开始界面返回时UI的淡入
        ///</summary>
        static bool gameStart;

        void Start()
        {
            #region 领域层初始化

            transTitle = transform.Find("Title");

            goMenu = transform.Find("Menu").gameObject;
            goLevelSelect = transform.Find("LevelSelect").gameObject;

            var btnStart = transform.Find("Menu/BtnStart").GetComponent<Button>();
            // On level 1 the start button gets one label and BtnNew stays inactive. Otherwise it
            // gets the other label, and BtnNew is shown and wired to NewGame. In both cases
            // BtnStart calls Continue.
            if (CeLevelManager.Instance.PlayingLevel == 1)
            {
                btnStart.GetComponent<TextMeshProUGUI>().text = "开始游戏";
            }
            else
            {
                btnStart.GetComponent<TextMeshProUGUI>().text = "继续游戏";
                var btnNew = transform.Find("Menu/BtnNew").GetComponent<Button>();
                btnNew.onClick.AddListener(() =>
                {
                    CeLevelManager.Instance.NewGame();
                });
                btnNew.gameObject.SetActive(true);
            }
            btnStart.onClick.AddListener(() =>
            {
                CeLevelManager.Instance.Continue();
            });

            var btnSelect = transform.Find("Menu/BtnSelect").GetComponent<Button>();
            btnSelect.onClick.AddListener(() =>
            {
                UIManager.Instance.FadeOut(() =>
                {
                    // The title sits at y 154 while the level select is shown, and the return
                    // button puts it back at 202.
                    transTitle.localPosition = Vector3.up * 154;
                    goMenu.SetActive(false);
                    goLevelSelect.SetActive(true);
                    UIManager.Instance.FadeIn();
                });
            });

            var btnExit = transform.Find("Menu/BtnExit").GetComponent<Button>();
            btnExit.onClick.AddListener(() =>
            {
                Application.Quit();
            });

            var transSelect = transform.Find("LevelSelect");
            transfSelections = transSelect.Find("Selections");

            var btnEnter = transSelect.Find("BtnEnter").GetComponent<Button>();
            btnEnter.onClick.AddListener(() =>
            {
                CeLevelManager.Instance.LoadLevel(selectedLevel);
            });
            // Found before the loop so each new toggle can join this group, which keeps only one
            // level selected at a time.
            groupToggle = transfSelections.GetComponentInChildren<ToggleGroup>();

            var btnReturn = transSelect.Find("BtnReturn").GetComponent<Button>();
            btnReturn.onClick.AddListener(() =>
            {
                UIManager.Instance.FadeOut(() =>
                {
                    transTitle.localPosition = Vector3.up * 202;
                    goLevelSelect.SetActive(false);
                    goMenu.SetActive(true);
                    UIManager.Instance.FadeIn();
                });
            });

            for (int i = 0; i < CeLevelManager.Instance.MaxLevel; i++)
            {
                var level = Instantiate(prefabLevelSelect, transfSelections);
                var togLevel = level.GetComponent<Toggle>();
                togLevel.group = groupToggle;
                var imgBtn = togLevel.GetComponent<Image>();
                // A per-iteration copy of i. Without it, every closure would share the loop
                // variable and see MaxLevel.
                int levelIndex = i;
                togLevel.onValueChanged.AddListener((state) =>
                {
                    // The third toggle (levelIndex 2) sets selectedLevel to 3. Switching a toggle
                    // off leaves selectedLevel alone and only tweens the colour to grey.
                    if (state)
                        selectedLevel = levelIndex + 1;
                    imgBtn.DOColor(state ? Color.white : Color.grey, timeSelectColorChange);
                });
                levelSelections.Add(togLevel);
            }

            // Setting isOn fires that toggle's listener, so selectedLevel starts as PlayingLevel.
            // PlayingLevel must lie between 1 and MaxLevel, or this index is out of range.
            levelSelections[CeLevelManager.Instance.PlayingLevel - 1].isOn = true;
            #endregion

            #region 表现层初始化//用于进入游戏时的场景转换效果

            // Because the field is static, it keeps its value when the scene loads again and a new
            // StartView starts.
            if (!gameStart)
            {
                gameStart = true;
            }
            else
            {
                UIManager.Instance.SceneFade(null, true);
            }
            #endregion
            // The start music plays only when no BGM source exists yet, so music that is already
            // playing continues.
            if (SoundManager.Instance.SourceBGM == null)
            {
                SoundManager.Instance.PlayBGM(startBgm);
            }
        }
    }
}
