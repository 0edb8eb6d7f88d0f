/*
 * Opens the unlock and combo popups directly on the live common view and presses their buttons
 * while no store or ad answers. It checks that the error popup appears, that closing it returns to
 * the menu, and that no purchase, price cut or reward is left behind.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void UnlockNowEndsInTheStoreNotAvailablePopupAndUnlocksNothing()
    {
        using (Play play = new Play())
        {
            CommonViewManager common = play.EnterMain();
            // The popup is activated directly, and the one-second wait lets it finish appearing
            // before the click.
            common.popupUnlockIap.SetActive(true);
            play.Run("wait 1", "click ButtonUnlockNow", "wait 3");

            string screen = play.Run("screen");
            Assert.Contains("text: Message: " + Strings.Instance.GetString("pmterror006"), screen);
            // The purchase manager must fall back to Idle, with no validated purchase and no price
            // cut.
            Assert.Equal(PurchaseManagerState.Idle, PurchaseManager.Instance.GetState());
            Assert.Empty(PurchaseManager.Instance.GetValidatedPurchases());
            Assert.False(SaveManager.Instance.IsPriceCut());

            play.Run("click ButtonClose", "wait 2");
            Assert.False(common.popupUnlockIap.activeSelf);
            Assert.Contains("button: ButtonIncomingTransmission:", play.Run("screen"));
        }
    }

    [Fact]
    public void AnOfferClosedWhileItFadesInEndsFadedOut()
    {
        using (Play play = new Play())
        {
            CommonViewManager common = play.EnterMain();
            common.popupUnlockIap.SetActive(true);
            // The close click comes 0.1 seconds after opening, while the popup is still fading in.
            // The one-second wait then lets any fade finish.
            play.Run("wait 0.1", "click ButtonClose", "wait 1");

            Assert.False(common.popupUnlockIap.activeSelf);
            Assert.Equal(0f, common.popupUnlockIap.GetComponent<CanvasGroup>().alpha);
        }
    }

    [Fact]
    public void WatchAdWithNoAdEndsInTheAdFailedPopupAndGivesNoReward()
    {
        using (Play play = new Play())
        {
            CommonViewManager common = play.EnterMain();
            bool rewarded = false;
            // The listener raises the flag only if a fast-forward confirmation is sent, which is
            // how a granted reward would show.
            EventManager.Instance.StartListening("OnFastForwardConfirm", () => rewarded = true);
            // The prelude type is set to FastForward so that the ad flow is tied to the event the
            // listener watches.
            AdsViewManager.SetPlayerAdViewPreludeActionType(PlayerAdViewPreludeActionType.FastForward);
            common.popupUnlockCombo.SetActive(true);
            play.Run("wait 1", "click ButtonWatchAd", "wait 3");

            Assert.Contains("text: Message: " + Strings.Instance.GetString("adfailed"), play.Run("screen"));

            play.Run("click ButtonClose", "wait 2");
            Assert.False(rewarded);
            Assert.Contains("button: ButtonIncomingTransmission:", play.Run("screen"));
        }
    }
}
