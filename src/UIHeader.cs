/*
 * Runs the header bar: on each OnUpdate it disables its three buttons while a popup is shown or
 * the footer disables buttons, slides the bar in or out, raises hearts from the stored timer, and
 * keeps heart, jewel and coin counts in step with GlobalInstance.currency. Ready fills the widgets
 * from GlobalInstance at start and on Refresh. Notificate is the outside entry point: it sets the
 * slide direction, the lock and pause flags, or drives the experience gauge through ExpSet. Pause
 * halts sliding and counter updates but not button disabling; Refresh clears both flags and
 * reloads.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Sub Scene/UI Header")]
public class UIHeader : BaseBehaviour
{
    /// <summary>
    /// Slide state: 1 moves the bar down to y = 0, -1 moves it up to y = 500, and 0 means idle; it
    /// returns to 0 on arrival.
    /// </summary>
    private int m_View;
    /// <summary>
    /// Set by Pause, this stops sliding and counter refresh in OnUpdate, while button disabling
    /// still runs.
    /// </summary>
    private bool m_Stop;
    /// <summary>
    /// While set, the click handlers ignore taps; Lock and Pause set it and Refresh clears it.
    /// </summary>
    private bool m_Lock;

#pragma warning disable 0649
    [SerializeField]
    private GameObject m_Root;
    [SerializeField]
    private GridAnchor m_Heart;
    [SerializeField]
    private NumberSprite2D m_HeartCount;
    [SerializeField]
    private BaloonItem m_HeartHint;
    [SerializeField]
    private ButtonSprite2D m_HeartButton;
    [SerializeField]
    private LabelText2D m_HeartTime;
    [SerializeField]
    private NumberSprite2D m_CoinCount;
    [SerializeField]
    private ButtonSprite2D m_CoinButton;
    [SerializeField]
    private NumberSprite2D m_DiaCount;
    [SerializeField]
    private ButtonSprite2D m_DiaButton;
    [SerializeField]
    private GaugeSprite2D m_ExpGauge;
    [SerializeField]
    private NumberSprite2D m_ExpNow;
    [SerializeField]
    private NumberSprite2D m_ExpMax;
    [SerializeField]
    private ParticleSystem m_ExpEffect;
    [SerializeField]
    private NumberSprite2D m_Rank;
#pragma warning restore 0649

    public UIFooter footer { get; set; }
    /// <summary>
    /// The setter discards the value it is given.
    /// </summary>
    public string mode { set { } }

    #region MonoBehaviour Functions

    protected override void OnStart()
    {
        Ready();

        // The bar starts idle and only moves after an Appear or Disappear notice.
        m_View = 0;
    }

    protected override void OnUpdate()
    {
        // Computed before the m_Stop check so the buttons follow popup and footer state even while
        // paused.
        bool disable = ((PopupController.activate && PopupController.visible) ||
					   (footer != null && footer.buttondisable));

        if (m_HeartButton != null) { m_HeartButton.disable = disable; }
        if (m_CoinButton != null) { m_CoinButton.disable = disable; }
        if (m_DiaButton != null) { m_DiaButton.disable = disable; }

        if (m_Stop) { return; }

        if (m_View != 0)
        {
            float y = this.transform.localPosition.y;
            if (m_View == 1)
            {
                // At 3000 units per second the full 500-unit slide takes about a sixth of a
                // second.
                y -= TimeService.deltaTime * 3000f;
                if (y <= 0f) { y = 0f; m_View = 0; }
            }
            else if (m_View == -1)
            {
                y += TimeService.deltaTime * 3000f;
                if (y >= 500f) { y = 500f; m_View = 0; }
            }
            this.transform.localPositionSetY(y);
        }

        bool update = false;

        if (m_HeartTime != null)
        {
            int min, sec;
            // The heart count is only ever raised to the regenerated value and never lowered, so
            // hearts above it are kept.
            int regenerated = HeartTimer(GlobalInstance.currency.hearttime, out min, out sec);
            if (regenerated > GlobalInstance.currency.heart)
            {
                GlobalInstance.currency.heart = regenerated;
                update = true;
            }

            if (min == 0 && sec == 0) { m_HeartTime.text = "00:00"; }
            else { m_HeartTime.text = string.Format("{0:D2}:{1:D2}", min, sec); }
        }

        if (m_Heart != null && m_HeartCount != null)
        {
            int heart, stock;
            HeartCount(GlobalInstance.currency.heart, out heart, out stock);

            // The grid is redrawn when its column count or the stock differ, or when regeneration
            // changed the heart count.
            if (m_Heart.column != heart || m_HeartCount.value != stock) { update = true; }

            if (update)
            {
                // Dispose and then Resize rebuild the grid with the new column count.
                m_Heart.column = heart;
                m_Heart.Dispose();
                m_Heart.Resize();

                m_HeartCount.value = stock;
                // The timer shows only when there is no surplus stock; otherwise the stock number
                // replaces it.
                if (m_HeartCount.value == 0)
                {
                    m_HeartTime.gameObject.SetActive(true);
                    m_HeartCount.gameObject.SetActive(false);
                }
                else
                {
                    m_HeartTime.gameObject.SetActive(false);
                    m_HeartCount.gameObject.SetActive(true);
                }
            }
        }

        if (m_DiaCount != null && m_DiaCount.value != GlobalInstance.currency.jewel)
        {
            m_DiaCount.value = GlobalInstance.currency.jewel;
        }

        if (m_CoinCount != null && m_CoinCount.value != GlobalInstance.currency.coin)
        {
            m_CoinCount.value = GlobalInstance.currency.coin;
        }
    }

    #endregion // MonoBehaviour Functions

    #region Private Functions

    void OnSingleHeart(GameObject arg)
    {
    }

    void OnDoubleHeart(GameObject arg)
    {
    }

    /// <summary>
    /// The three click handlers do nothing while m_Lock is set.
    /// </summary>
    void OnClickHearts(GameObject arg)
    {
        if (m_Lock) { return; }

        PopupController.ShowHeartBuy();
    }

    void OnClickCoins(GameObject arg)
    {
        if (m_Lock) { return; }

        PopupController.ShowJemTrade();
    }

    void OnClickDias(GameObject arg)
    {
        if (m_Lock) { return; }

        PopupController.ShowJemBuy();
    }

    #region Header Functions

    void Ready()
    {
        if (m_HeartTime != null)
        {
            int min, sec;
            HeartTimer(GlobalInstance.currency.hearttime, out min, out sec);
            if (min == 0 && sec == 0) { m_HeartTime.text = "00:00"; }
            else { m_HeartTime.text = string.Format("{0:D2}:{1:D2}", min, sec); }
        }

        if (m_Heart != null && m_HeartCount != null)
        {
            int heart, stock;
            HeartCount(GlobalInstance.currency.heart, out heart, out stock);
            m_Heart.column = heart;
            m_Heart.Dispose();
            m_Heart.Resize();
            m_HeartCount.value = stock;
        }

        if (m_HeartTime != null && m_HeartCount != null)
        {
            if (m_HeartCount.value == 0)
            {
                m_HeartTime.gameObject.SetActive(true);
                m_HeartCount.gameObject.SetActive(false);
            }
            else
            {
                m_HeartTime.gameObject.SetActive(false);
                m_HeartCount.gameObject.SetActive(true);
            }
        }

        if (m_DiaCount != null)
        { m_DiaCount.value = GlobalInstance.currency.jewel; }

        if (m_CoinCount != null)
        { m_CoinCount.value = GlobalInstance.currency.coin; }

        if (m_ExpGauge != null)
        {
            m_ExpGauge.value = GlobalInstance.user.exp;
            m_ExpGauge.max = GlobalInstance.user.expmax;
        }
        if (m_ExpNow != null)
        {
            // The experience ratio is clamped to 0..1 and shown as a percent; for example 30 of
            // 120 gives 25.
            var amount = (float)GlobalInstance.user.exp / (float)GlobalInstance.user.expmax;
            m_ExpNow.value = (int)(MathHelper.Clamp01(amount) * 100f);
        }
        if (m_ExpMax != null)
        {
        }
        if (m_ExpEffect != null)
        {
            // The effect starts hidden; ExpGain activates it through ExpSet.
            m_ExpEffect.gameObject.SetActive(false);
        }
        if (m_Rank != null)
        {
            m_Rank.value = GlobalInstance.user.level;
        }
    }

    /// <summary>
    /// Takes the Unix time in seconds at which hearts are full, returns the hearts available now
    /// and outputs a countdown. A time of zero or less, or one already passed, gives HeartMax and
    /// 00:00.
    /// </summary>
    int HeartTimer(long time, out int min, out int sec)
    {
        if (time > 0)
        {
            var now = UnixEpoch.nowSeconds;
            var elapsed = time - now;
            if (elapsed >= 0)
            {
                // count is the number of whole 30-minute slots left, and margin rounds up a
                // partial slot. missing is the number of hearts still missing. For example, 4000 s
                // left gives 2 + 1 = 3 missing, so 2 are available.
                var count = (int)(elapsed / (long)ConstTime.HeartTime);
                var margin = (elapsed % (long)ConstTime.HeartTime != 0) ? 1 : 0;
                var missing = count + margin;
                // With 9000 s or more left, the countdown shows the remaining time minus 7200 s;
                // for example 10000 s becomes 2800 s, shown as 46:40. Below that it shows only the
                // remainder within the current slot.
                if (elapsed >= 9000L)
                {
                    elapsed -= 7200L;
                    min = (int)(elapsed / 60L);
                    sec = (int)(elapsed % 60L);
                }
                else
                {
                    elapsed %= (long)ConstTime.HeartTime;
                    min = (int)(elapsed / 60L);
                    sec = (int)(elapsed % 60L);
                }

                // Minutes are capped at 99 so the display keeps two digits.
                min = Mathf.Clamp(min, 0, 99);
                sec = Mathf.Clamp(sec, 0, 59);

                // Max keeps the result at zero or above when more hearts are missing than
                // HeartMax.
                return Mathf.Max((int)ConstValue.HeartMax - missing, 0);
            }
        }

        min = 0; sec = 0;
        return (int)ConstValue.HeartMax;
    }

    /// <summary>
    /// Splits a heart total into icons and a surplus: up to HeartMax all are icons with no stock,
    /// and above it, for example HeartMax + 3, gives HeartMax icons and a stock of 3.
    /// </summary>
    void HeartCount(int heart, out int disp, out int stock)
    {
        if (heart <= (int)ConstValue.HeartMax)
        { disp = heart; stock = 0; }
        else
        { disp = (int)ConstValue.HeartMax; stock = heart - (int)ConstValue.HeartMax; }
    }

    /// <summary>
    /// Applies given heart, jewel and coin values instead of reading GlobalInstance, and redraws
    /// the heart grid only on change.
    /// </summary>
    void CoinCount(int heart, int jewel, int coin)
    {
        if (m_Heart != null && m_HeartCount != null)
        {
            int disp, stock;
            HeartCount(heart, out disp, out stock);

            if (m_Heart.column != disp || m_HeartCount.value != stock)
            {
                m_Heart.column = disp;
                m_Heart.Dispose();
                m_Heart.Resize();

                m_HeartCount.value = stock;
                if (m_HeartTime != null)
                {
                    if (m_HeartCount.value == 0)
                    {
                        m_HeartTime.gameObject.SetActive(true);
                        m_HeartCount.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_HeartTime.gameObject.SetActive(false);
                        m_HeartCount.gameObject.SetActive(true);
                    }
                }
            }
        }

        if (m_DiaCount != null && m_DiaCount.value != jewel)
        { m_DiaCount.value = jewel; }

        if (m_CoinCount != null && m_CoinCount.value != coin)
        { m_CoinCount.value = coin; }
    }

    /// <summary>
    /// Sets the gauge, the percent label and the rank. When effect is true, the particle effect is
    /// placed along x from -142 to 228 in proportion to progress. If the effect is inactive, it is
    /// only activated; if it is already active, it is played and moved. When effect is false, an
    /// active effect is stopped but stays active.
    /// </summary>
    void ExpSet(int rank, int now, int max, bool effect)
    {
        // The progress from Amount01 feeds both the percent label and the effect position.
        var amount = MathHelper.Amount01((float)now, 0f, (float)max);

        if (m_ExpGauge != null) { m_ExpGauge.value = now; m_ExpGauge.max = max; }
        if (m_ExpNow != null) { m_ExpNow.value = (int)(amount * 100f); }
        if (m_ExpMax != null) { }
        if (m_ExpEffect != null)
        {
            if (!m_ExpEffect.gameObject.activeSelf)
            {
                if (effect)
                {
                    m_ExpEffect.gameObject.SetActive(true);
                    m_ExpEffect.transform.localPositionSetX(MathHelper.Lerp(amount, -142, 228));
                }
            }
            else
            {
                if (effect)
                {
                    if (!m_ExpEffect.isPlaying) { m_ExpEffect.Play(); }
                    m_ExpEffect.transform.localPositionSetX(MathHelper.Lerp(amount, -142, 228));
                }
                else
                {
                    if (!m_ExpEffect.isStopped) { m_ExpEffect.Stop(); }
                }
            }
        }
        if (m_Rank != null) { m_Rank.value = rank; }
    }

    #endregion // Header Functions

    #endregion // Private Functions

    /// <summary>
    /// Returns 0 for a handled notice and -1 otherwise. Lock expects a bool, and the Exp notices
    /// expect rank, now and max as boxed ints; any other type throws on unboxing.
    /// </summary>
    public int Notificate(HeaderNotice notice, params object[] arguments)
    {
        switch (notice)
        {
            case HeaderNotice.Appear: m_View = 1; return 0;
            case HeaderNotice.Disappear: m_View = -1; return 0;
            case HeaderNotice.Lock: m_Lock = (bool)arguments[0]; return 0;
            case HeaderNotice.Pause: m_Stop = true; m_Lock = true; return 0;
            // Refresh clears both flags and reloads every value, so the header matches state
            // changed while it was paused.
            case HeaderNotice.Refresh: m_Stop = false; m_Lock = false; Ready(); return 0;
            case HeaderNotice.ExpStart: ExpSet((int)arguments[0], (int)arguments[1], (int)arguments[2], false); return 0;
            case HeaderNotice.ExpGain: ExpSet((int)arguments[0], (int)arguments[1], (int)arguments[2], true); return 0;
            case HeaderNotice.ExpEnd: ExpSet((int)arguments[0], (int)arguments[1], (int)arguments[2], false); return 0;
            default: break;
        }
        return -1;
    }
}
