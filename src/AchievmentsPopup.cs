/*
 * Builds the scrollable grid of achievement tiles, plus two buttons that open the Google Play
 * achievements and leaderboards screens. BuildGUI lays out the grid and listens for one
 * ActionAchievementUpdated event, on which Recreate drops the old tiles and rebuilds them from
 * AchManager. The _removed flag records that this listener is already gone, so CloseGUI
 * unsubscribes only when no update arrived. Both Google Play buttons check reachability and
 * connection state before opening anything.
 */
using UnityEngine;

public class AchievmentsPopup : PopupBase 
{
    //achievements scrollable list
    public Object buttonPrefab;
    public TextMesh titleText;
    public Transform parent;
    public Transform scrollGag;
    private bool _removed;

    public override void BuildGUI()
    {
        Configure();

        GooglePlayManager.ActionAchievementUpdated += Recreate;

        CreateButton("Android/ach_button", new Vector3(0, transform.position.y + 5, 0));

        CreateButton("Android/lb_button", new Vector3(0, transform.position.y + 5, 0));

    }

    private void Recreate(GP_AchievementResult result)
    {
        GooglePlayManager.ActionAchievementUpdated -= Recreate;

        // Recreate unsubscribes itself, so the grid is rebuilt at most once per BuildGUI.
        _removed = true;

        // The old tiles give way to the new set.
        foreach (Transform tile in parent)
            Destroy(tile.gameObject);
        Configure();
    }

    protected override void CloseGUI()
    {
        if (!_removed)
        {
            GooglePlayManager.ActionAchievementUpdated -= Recreate;
        }
    }

    private void Configure()
    {
        AchievementDescription[] ades = SingleScript<AchManager>.instance.allAchievments;

        titleText.text = LocaleManager.GetText("Achievements.title") + ": " + SingleScript<AchManager>.instance.doneAchievements.Length + '/' + ades.Length;

        const int AchPerRow = 5;
        const float buttonOffset = 70f;


        for (int i = 0; i < ades.Length; ++i)
        {
            GameObject obj = Instantiate(buttonPrefab) as GameObject;
            obj.GetComponent<AchievmentButton>().Configure(ades[i]);

            obj.transform.parent = parent;
            // Five tiles per row, 70 units apart and centred on x. Row r sits at z = 100 - 70r,
            // because (i % 5 - i) / 5 is an exact integer division giving -r. For i = 7: x = 70 *
            // (2 - 2) = 0 and z = (2 - 7) / 5 * 70 + 100 = 30.
            obj.transform.localPosition = new Vector3(buttonOffset * (i % AchPerRow - (AchPerRow - 1) * 0.5f), 0f, (i % AchPerRow - i) / AchPerRow * buttonOffset + 100f);
            obj.transform.localEulerAngles = new Vector3(270f, 180f, 0f);



            if (i == ades.Length - 1)
            {
                // scrollGag is placed 100 units past the last tile in z.
                scrollGag.position = obj.transform.position + new Vector3(0, 0, 100);
            }
        }

    }

    private void CreateButton(string path, Vector3 pos)
    {
        GameObject button = Instantiate(Resources.Load(path), pos, Quaternion.Euler(270f, 180f, 0f)) as GameObject;
        button.transform.parent = transform.GetChild(0);
        button.GetComponent<GolButton>().target = gameObject;

    }

    private void OnAch()
    {

        // With no network, a fail popup opens; with Google Play not connected, the G_PLUS popup
        // opens instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.INET);
        }
        else if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.G_PLUS);
        }
        else if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
        {

            GooglePlayManager.Instance.ShowAchievementsUI();  
        }
    }

    private void OnLb()
    {
        
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.INET);
        }
        else if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.G_PLUS);
        }
        else if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
        {

            GooglePlayManager.Instance.ShowLeaderBoardsUI();
        }
    }


    private void OnBack()
    {
        NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
    }

}
