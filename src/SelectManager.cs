/*
 * Builds the stage-select screen. Awake unlocks stage buttons from saved clear records. Start may
 * show an interstitial ad, plays music, sizes the grid rows and fades the screen in. Pressing a
 * stage button loads the scene named after that button and locks the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージセレクトの処理
/// </summary>
public class SelectManager : GameManager
{
    public GameObject btn_home;
    public GameObject select_frame;
    public GameObject[] btn_stages;
    public GameObject[] btn_bases;
    public GameObject[] btn_num;

    protected override void Awake()
    {
        base.Awake();
        SelectInit();
    }

    protected override IEnumerator Start()
    {
        RandomSelectInst(); // ステージセレクト完了時にインステ表示
        AudioController.PlayMusic("opening");
        yield return null;
        // Each row gets an eighth of the frame's height, so 800 gives 100. The grid is enabled
        // only after cellHeight is set.
        float _height = select_frame.GetComponent<UIWidget>().localSize.y / 8;
        UIGrid _grid = select_frame.GetComponent<UIGrid>();
        _grid.cellHeight = _height;
        _grid.enabled = true;
        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
    }

    /// <summary>
    /// ステージボタンを押して、それぞれのステージへ
    /// </summary>
    /// <param name="obj"></param>
    public void BtnStage(GameObject obj)
    {
        if (!btn.system_limiter)
        {
            AudioController.Play("btn_start");                  //効果音再生
            string stageNum = string.Empty;
            // A button named BtnStage03 gives "03" and loads Stage03. The home button and the
            // first seven stage buttons then lose their colliders, so no further press registers.
            stageNum = obj.name.Replace("BtnStage", string.Empty);
            StartCoroutine(SceneMove("Stage" + stageNum, ui.top_fade.FadeIn(2f, 0f)));
            btn_home.GetComponent<Collider2D>().enabled = false;
            for (int i = 0; i < 7; i++)
            {
                btn_stages[i].GetComponent<Collider2D>().enabled = false;
            }
        }
    }

    public void RandomSelectInst()
    {
        int rand = PlayerPrefs.GetInt("stselect_showrate", 100);
        // Random.Range(int, int) excludes 100, so rolls run 1 to 99. A rate of 30 shows the ad on
        // 29 of 99 rolls, and the default of 100 always shows it.
        if (Random.Range(1, 100) < rand) AdInterstitial.Instance.StageSelectAdShow();
    }

    private void SelectInit()
    {
        btn_stages[0].GetComponent<Collider2D>().enabled = true;                                    //ステージ1は常にボタン有効
        btn_num[0].GetComponent<UILabel>().color = Color.white;
        
        for (int i = 0; i < 8; i++)
        {
            // Only the key's presence counts. If ClearStage3 exists (i = 2), btn_stages[3] is
            // unlocked, and i < 7 keeps the index at 7 or below.
            if (PlayerPrefs.HasKey("ClearStage" + (i+1)) && i < 7)
            {
                btn_num[i+1].GetComponent<UILabel>().color = Color.white;
                btn_stages[i+1].GetComponent<Collider2D>().enabled = true;                          //次のステージが有効
            }
        }
    }
}
