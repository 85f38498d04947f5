/*
 * Turns the Facebook events raised by FBActionHandler into UI changes, analytics reports and error
 * popups. It subscribes while the component is enabled. On login it starts the score load, on
 * login failure or logout it restores the connect button and clears the rows, and after a
 * friend-list result it shows friends one second later.
 */
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;

public class FBEventReceiver : MonoBehaviour
{
    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static event from holding
        // handlers of disabled or destroyed receivers.
        FBActionHandler.fbEventHandler += FBEventReceived;
    }

    private void OnDisable()
    {
        FBActionHandler.fbEventHandler -= FBEventReceived;
    }

    private void ErrorPopup()
    {
        // Shows one shared network-problem modal, built from translated texts, for every failure
        // case that uses it.
        ModalManager.DisplayOKModal(LocaleManager.Translate("ok"), LocaleManager.Translate("oops"), LocaleManager.Translate("there_was_a_problem_connection_to_the_network"), ModalIconName.Failed);
    }

    private void FBEventReceived(FB_EVENTS events)
    {
        Debug.Log("Event Name " + events.ToString());

        switch (events)
        {
            case FB_EVENTS.LOGIN_SUCCESS:
                AnalyticsManager.Report("Facebook_Logged_In");
                FBUI.Instance.loadingIcon.SetActive(true);
                // Starts the score query and invitable-friends refresh, with the loading icon
                // shown while the data arrives.
                FBActionHandler.Instance.LoadScore();
                FBActionHandler.Instance.GetRequests();
                FBUI.Instance.connectButton.SetActive(false);
                break;

            case FB_EVENTS.LOGIN_FAILED:
                FBActionHandler.Instance.ShowFriendListUI(false);
                FBUI.Instance.connectButton.SetActive(true);
                FBActionHandler.Instance.DeleteInfo();
                break;

            case FB_EVENTS.LOGOUT:
                FBActionHandler.Instance.ShowFriendListUI(false);
                FBUI.Instance.connectButton.SetActive(true);
                FBActionHandler.Instance.DeleteInfo();
                break;

            case FB_EVENTS.GIFT_SEND_FAILED:
                ErrorPopup();
                break;

            case FB_EVENTS.CHALLENGE_SUCCESS:
                AnalyticsManager.Report("Facebook_Challenged");
                break;

            case FB_EVENTS.CHALLENGE_FAILED:
                ErrorPopup();
                break;

            case FB_EVENTS.FRIEND_SCORE_FAILED:
                break;

            case FB_EVENTS.FRIEND_LIST_SUCCESS:
                // Invoke finds the method by name, so this string must match the private
                // LoadFriends below. Success and failure both show the list after one second.
                Invoke("LoadFriends", 1f);
                break;

            case FB_EVENTS.FRIEND_LIST_FAILED:
                Invoke("LoadFriends", 1f);
                break;

            case FB_EVENTS.SCORE_SEND_SUCCESS:
                break;

            case FB_EVENTS.SCORE_SEND_FAILED:
                break;

            case FB_EVENTS.CONNECTION_FAILURE:
                ErrorPopup();
                break;

            case FB_EVENTS.SHARE_FAILED:
                ErrorPopup();
                break;

            case FB_EVENTS.INVITE_SUCCESS:
                AnalyticsManager.Report("Facebook_Invited");
                break;

            case FB_EVENTS.INVITE_FAILED:
                ErrorPopup();
                break;

            case FB_EVENTS.FRIENDLIST_LOADED:
                break;
        }
    }

    private void LoadFriends()
    {
        // Unity's bool test is false for a missing or destroyed FBUI, so the call is skipped when
        // no UI exists.
        if (FBUI.Instance)
        {
            FBUI.Instance.ShowFriends();
        }
    }
}
