/*
 * Serves as the scene-side host and control panel for the automated player. On Awake it either
 * destroys its own object when isDisabled is set, or registers itself as the static a, builds an
 * AgentStateController and shows the simple GUI. The panel's buttons tune the controller's join
 * delay and start the bot. After that, Update ticks the controller every frame, and the
 * finish-line callbacks are passed straight on to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Agent : MonoBehaviour {

    public static Agent a;

    private bool isActive = false;

    private AgentStateController agent;

    public bool isDisabled = false;

    [SerializeField]
    private Text statusText;

    [SerializeField]
    private Button startButton;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private GameObject simpleGUI;

    [SerializeField]
    private Text waitBeforeJoinText;

    private int runsCount = 0;

    [SerializeField]
    private Text runsText;

    public void Awake()
    {
        // isDisabled is read only here, so it must already be set when Awake runs. A disabled bot
        // removes its whole GameObject and never assigns a.
        if (isDisabled)
            DestroyTheBot();
        else
        {
            a = this;
            agent = new AgentStateController();
            // The label shows the delay rounded to whole seconds, starting from the controller's
            // default of 5.
            waitBeforeJoinText.text = Mathf.RoundToInt(agent.WaitForPlayerBeforeJoiningTime).ToString();
            runsText.text = "0";
            simpleGUI.SetActive(true);
        }
    }

    public void WaitTimeUp()
    {
        agent.WaitForPlayerBeforeJoiningTime++;
        waitBeforeJoinText.text = Mathf.RoundToInt(agent.WaitForPlayerBeforeJoiningTime).ToString();
    }

    public void WaitTimeDown()
    {
        // The delay is clamped at zero. For example, 0.5 minus 1 gives -0.5, and Max turns that
        // into 0.
        agent.WaitForPlayerBeforeJoiningTime = Mathf.Max(0, agent.WaitForPlayerBeforeJoiningTime - 1);
        waitBeforeJoinText.text = Mathf.RoundToInt(agent.WaitForPlayerBeforeJoiningTime).ToString();
    }
    

    public void StartTheBot()
    {
        Controller.c.GetCache().AddOriginal("RELAY_POINT");
        // The start and close buttons are locked once the bot runs, and nothing in this class
        // unlocks them again.
        UpdateTheUIOnStart();
        SetAgentOnMarker();
        StartTheAgent();
    }

    private void UpdateTheUIOnStart()
    {
        isActive = true;
        startButton.interactable = false;
        closeButton.interactable = false;
        statusText.text = "running";
        statusText.color = Color.green;
    }

    private void SetAgentOnMarker()
    {
        // Marks the multiplayer manager as driven by a robot before the state machine starts.
        MultiplayerManager.mm.isRobot = true;
    }

    private void StartTheAgent()
    {
        agent.StartNew();
    }

    public void DestroyTheBot()
    {
        Destroy(gameObject);
    }

    public void Update()
    {
        // The controller is ticked only after StartTheBot sets isActive. The run counter below is
        // refreshed whether or not the bot is running.
        if(isActive)
            agent.Update();

        UpdateRuns();
    }

    private void UpdateRuns()
    {
        // The label is rewritten only when the controller's count differs from the last value
        // shown, not on every frame.
        if(runsCount != agent.RunsCount)
        {
            runsCount = agent.RunsCount;
            runsText.text = runsCount.ToString();
        }
    }

    public void FinishLineReached(float atDistance, RelayPoint[] finishPoints)
    {
        agent.FinishLineReached(atDistance, finishPoints);
    }

    public void FinalDestinationReached()
    {
        agent.FinalDestinationReached();
    }
}
