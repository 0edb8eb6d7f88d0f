/// <summary>
/// Analytics parameter values, always used through ToString(). The lettered ones are the onboarding
/// steps in the order the player meets them.
/// </summary>
public enum ParamValue
{
    a_introShow,
    b_loadingUnseedShow,
    c_loadingSatlinkShow,
    d_briefingShow,
    e_briefingMailClicked,
    f_briefingNext1Clicked,
    g_briefingNext2Clicked,
    h_briefingNext3Clicked,
    i_briefingEraseClicked,
    j_mainShow,
    k_transmissionShow,

    adKey,
    rewardFastForward,
    rewardRemoveAds,
    rewardRewind,
    methodFacebook,
    signInSuccess,
    signInFailed,
}
