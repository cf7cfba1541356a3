/*
 * Tracks a run's zombie, trick and time scores in static fields and shows them on the HUD. Start
 * resets that state and builds a pool of five score popups. Update advances the timer while
 * startTimer is set, and AddScore adds points and shows a popup. The static properties give the
 * final tally, where TotalScore includes a time bonus that falls as elapsedTime grows.
 */
using UnityEngine;

/// <summary>
/// Scorer class handles the tracking of how many zombies killed, how many tricks performed, and the running time
/// of the current track.
/// </summary>
public class Scorer : MonoBehaviour
{
    public GameObject scorePrefab;
    public tk2dTextMesh totalScoreMesh;
    public tk2dTextMesh timeMesh;
    public tk2dTextMesh bestTimeMesh;
    public tk2dTextMesh zombieCountMesh;
    public tk2dSprite zombieIcon;

    /// <summary>
    /// Popups are reused in turn, and currentScorePoolIdx names the next one.
    /// </summary>
    private GameObject[] scorePool;
    private int currentScorePoolIdx;

    private static int zombieScore;
    private static int trickScore;
    private static int totalScore;

    /// <summary>
    /// _zombieCount keeps the starting total for NumStars, while _currentzombieCount counts down on
    /// each kill for the HUD.
    /// </summary>
    private static int _zombieCount;
    private static int _currentzombieCount;

    public static float elapsedTime;

    public static float targetTime = 20f;

    public static bool startTimer;

    public static int zombieCount 
    {
        get{ return _zombieCount; }
        // Sets both counts, so assigning a total also resets the remaining count.
        set { _currentzombieCount = _zombieCount = value; }
    }

    private void Start()
    {
        scorePool = new GameObject[5];
        for (int i = 0; i < scorePool.Length; i++)
        {
            scorePool[i] = (GameObject) Instantiate(scorePrefab);
        }

        // Static fields outlive a scene, so each new track must zero them here.
        totalScore = trickScore = zombieScore = 0;
        zombieCount = 0;
        targetTime = 20f;
        elapsedTime = 0;
        startTimer = false;
        if (bestTimeMesh != null) 
        {
            int numStars;
            int points;
            float time;
            if (Level.CurrentLevel != null &&
                Settings.Instance.GetScore(Level.CurrentLevel.DisplayName, out points, out numStars, out time))
            {
                // Shows the stored best time, so 12.3 appears as "12.30/".
                bestTimeMesh.text = string.Format("{0:0.00}/", time);
            }
            else
            {
                bestTimeMesh.GetComponent<Renderer>().enabled = false;
            }

            //have to do stuff like change the mesh color for story time track
            Color c = (TrackManager.currentWorld == (int)World.city) ? Color.black : Color.white;
            zombieIcon.color = c;
            zombieCountMesh.color = c; 
            timeMesh.color = c; 
            bestTimeMesh.color = c;

        }
    }

    void Update()
    {
        if (startTimer)
        {
            elapsedTime += Time.deltaTime;
            if (timeMesh != null) timeMesh.text = string.Format("{0:0.00}", elapsedTime);
        }
        if (zombieCountMesh != null) zombieCountMesh.text = _currentzombieCount.ToString();
    }

    public void AddScore(string msg, int amt, ScoreType scoreType)
    {
        AddScore(msg, amt, scoreType, Utils.Bike.transform.position, Utils.Bike.GetComponent<Rigidbody2D>().velocity);
    }

    public void AddScore(string msg, int amt, ScoreType scoreType, Vector2 pos, Vector2 v)
    {
        switch (scoreType)
        {
            case ScoreType.trick:
                trickScore += amt;
                break;
            case ScoreType.zombie:
                zombieScore += amt;
                // Only zombie scores lower the remaining count; any other ScoreType adds only to
                // totalScore.
                _currentzombieCount--;
                break;
        }
        totalScore += amt;
        // A zero or negative amount shows the message without a number line.
        string amtStr = amt > 0 ? amt.ToString() : string.Empty;
        string display = string.Format("{0}\n{1}", msg, amtStr);
        GameObject scoreObj = scorePool[currentScorePoolIdx];
        // Wraps after the last slot: with five popups the index runs 0 to 4 and then back to 0, so
        // a sixth score reuses the first popup.
        currentScorePoolIdx = currentScorePoolIdx < scorePool.Length - 1 ? currentScorePoolIdx + 1 : 0;
        scoreObj.GetComponent<ScoreText>().ShowScore(display, pos, v);
        if (totalScoreMesh != null) totalScoreMesh.text = totalScore.ToString();
    }

    public static int NumStars
    {
        get
        {
            // Example: 3 zombies give a maxScore of 4000, so a TotalScore of 4000 or more earns 3
            // stars, 2000 or more earns 2, and anything less earns 1.
            float maxScore = zombieCount * 1000 + 1000;
            return TotalScore >= maxScore ? 3 : TotalScore >= maxScore / 2 ? 2 : 1;
        }
    }

    public static int ZombieScore
    {
        get { return zombieScore; }
    }

    public static int TrickScore
    {
        get { return trickScore; }
    }

    public static int TimeScore
    {
        // The bonus is 1000 points per second under targetTime: 12.5 seconds against 20 gives
        // 7500, and any time past 20 gives 0.
        get { return (int) Mathf.Max(0, (targetTime - elapsedTime)*1000); }
    }

    public static float TrackTime
    {
        get { return elapsedTime; }
    }

    public static int TotalScore
    {
        // This is computed fresh from the parts, including the time bonus, unlike the totalScore
        // field the HUD shows, which only sums AddScore amounts.
        get { return ZombieScore + TrickScore + TimeScore; }
    }
}
