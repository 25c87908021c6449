/// <summary>
/// Keeps the arena state as static fields shared by the whole program: scores, win and loss counts,
/// streaks, remaining lives and prizes, tickets, ranking strings and season timing. The constants
/// give upper bounds for lives, prizes, win streak and daily tries. Assigning _curTicket also plays
/// a cash effect on the top camp UI.
/// </summary>
public class PvpData
{
    public const int kMaxLifeCount = 5;
    public const int kMaxPrizeCount = 3;
    public const int kMaxWinStreak = 7;
    public const int kMaxTodayTryCount = 7;

    public static bool _pvpInfoReceived = false;
    public static int _curScore = 0;
    public static int _highScore = 0;
    public static int _winCount = 0;
    public static int _loseCount = 0;
    public static int _revengeCount = 0;
    public static int _remainedLifeCount = 0;
    public static int _remainedPrizeCount = 0;
    public static int _remainedGiveupCount = 0;
    public static float _refreshTargetTime = 0.0f;

    public static int _curWinStreak = 0;
    public static int _highWinStreak = 0;

    public static int _revengeGold = 0; // 복수하기를 골드로 구매하는 비용
    public static int _lifeRestoreGold = 0;

    public static int _today_try_count = 0; // 아레나에 몇번 참여했느냐
    public static int _today_win_streak = 0; // 오늘 최대로 기록한 연승

    /// <summary>
    /// Today's win and loss counts are held as strings, like the ranking fields below, not as ints.
    /// </summary>
    public static string _todayWin = string.Empty; // 오늘 승수 
    public static string _todayLose = string.Empty; // 오늘 패수


    public static string _grade = string.Empty;
    public static string _rank = string.Empty;
    public static string _score = string.Empty;
    public static string _win = string.Empty;
    public static string _lose = string.Empty;
    public static string _last_week = string.Empty;
    public static string _this_week = string.Empty;
    public static string _today = string.Empty;

    public static int _lastWeekPrize_ItemCode = 0;
    public static int _lastWeekPrize_ItemPrice = 0;

    public static int _curRank = 0; // 어제 몇등이냐
    public static int _curPercent = 0; // 어제 상위 몇프로냐
    public static int _lastRank = 0; // 저번주에 몇등이냐(어제 제외)
    public static int _prizeAcquired = 0; // 어제 보상을 획득한적이 있냐

    private static int curTicket = 0;
    public static int _curTicket
    {
        get { return curTicket; }
        set
        {
            curTicket = value;
            // Runs on every assignment, even when the value is unchanged, so
            // CommonUi._topUiOfCampPage must exist before tickets are set.
            CommonUi._topUiOfCampPage.UpdateCashFx("Input_BattleP");
        }
    }
    public static int _maxTicket = 0;

    public static double _nextSeason = 0;
    public static double _lastUpdate = 0;

    public static float _interval = 0;
}
