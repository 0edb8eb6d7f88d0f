/*
 * Plays a timed sonar scene for one team position. OnEnable places the camera, sonar centres and
 * three NPC icons around the position chosen by the static teamPositionIdentifier, and schedules a
 * return to the transmission view after viewLifeTime seconds. The identifier is cast to int to
 * index three-entry arrays, so only values 0 to 2 work. For positions flagged in
 * unknownLifeformPresence, MasterAlarmEffect blinks an unknown lifeform and a master alarm with
 * sounds. FaderEffect fades the screen just before the exit, and OnDisable silences the sounds and
 * stops the alarm.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseViewManager : MonoBehaviour
{

    public GameObject transmissionView;

    //-----
    
    public GameObject imageNpcIcon0;
    public GameObject imageNpcIcon1;
    public GameObject imageNpcIcon2;
    
    //-----

    public GameObject cameraPivot;

    //-----

    public AnimatedSonarImpulse sonarImpulseAnimation;
    public AnimatedSonarImpulse npcImpulseAnimation;

    public GameObject sonarImpulseObject;
    public GameObject npcImpulseObject;

    //-----

    public FaderManager fader;

    //-----

    public GameObject masterAlarm;
    public GameObject unknownLifeform;

    //-----

    public Camera geoemtryCamera;

    //-----
    
    
    private float viewLifeTime = 20.0f;

    /// <summary>
    /// Indexed by team position: index 0 shows no lifeform, while indexes 1 and 2 run the alarm
    /// sequence.
    /// </summary>
    private bool[] unknownLifeformPresence = new bool[] { false, true, true };

    
    /// <summary>
    /// Static and set through SetTeamPosition before the view is enabled. An NPC icon is shown only
    /// when its alive flag is exactly 1.
    /// </summary>
    private static TeamPositionIdentifier teamPositionIdentifier = TeamPositionIdentifier.NORTH;

    private static int npc0Alive = 0;
    private static int npc1Alive = 0;
    private static int npc2Alive = 0;

    /// <summary>
    /// World position of the lifeform per team index, used for both the blinking image and the
    /// sonar impulse centre.
    /// </summary>
    private Vector3[] unknownLifeformPosition = new Vector3[] {
        new Vector3(-33.0f, -74.0f, -3.0f),
        new Vector3(-33.0f, -74.0f, -3.0f),
        new Vector3(83.0f, -74.0f, 3.5f)
    };

    //-----

    private Vector3 prevCameraOffset = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Per team index, this is both the half-width of the random square used to place the icons and
    /// the minimum gap required between any two icons.
    /// </summary>
    private float[] offsetMagnitude = new float[] { 8.0f, 5.0f, 8.0f };
    private Vector3[] cameraPos = new Vector3[] {
        new Vector3(0.0f, 0.0f, -175.0f),
        new Vector3(0.0f, 0.0f, -165.0f),
        new Vector3(0.0f, 0.0f, -150.0f)
    };
    /// <summary>
    /// Team centre per team index, shared by the NPC impulse, both falloff effects, the icons and
    /// the camera pivot.
    /// </summary>
    private Vector3[] npcTeamPositions = new Vector3[] {
        new Vector3(9.0f, -16.0f, 0.0f),
        new Vector3(-90.0f, -83.5f, -15.0f),
        new Vector3(140.0f, -84.75f, 1.0f)
    };


    /// <summary>
    /// Kept so that a re-enable or a disable can stop a running alarm sequence.
    /// </summary>
    private Coroutine coroutineMasterAlarmEffect;

    //-----

    public static void SetTeamPosition(TeamPositionIdentifier _teamPositionIdentifier, int _npc0Alive, int _npc1Alive, int _npc2Alive)
    {
        teamPositionIdentifier = _teamPositionIdentifier;

        npc0Alive = _npc0Alive;
        npc1Alive = _npc1Alive;
        npc2Alive = _npc2Alive;
    }

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    void OnDisable()
    {
        // Skipped during quit. AudioManager availability is checked before its sounds are killed.
        if (!AppManager.isQuitting) {
            if (AudioManager.IsAvailable()) {
                AudioManager.Instance.KillSfx("unknown_lifeform", -1.0f);
                AudioManager.Instance.KillSfx("unknown_lifeform_alarm", -1.0f);
            }

            StopCoroutineMasterAlarmEffect();
        }
    }

    void StopCoroutineMasterAlarmEffect()
    {
        if (null != coroutineMasterAlarmEffect) {
            StopCoroutine(coroutineMasterAlarmEffect);
            coroutineMasterAlarmEffect = null;
        }
    }



    void OnEnable()
    {

        geoemtryCamera.transform.position = cameraPos[(int)teamPositionIdentifier];

        sonarImpulseObject.SetActive(false);
        masterAlarm.SetActive(false);
        unknownLifeform.SetActive(false);

        npcImpulseObject.SetActive(true);
        npcImpulseAnimation.SetCenterPosition(npcTeamPositions[(int)teamPositionIdentifier]);
        
        // Half-second fades: the fade-in that FaderEffect starts at 18.9 s ends around 19.4 s,
        // before the exit Invoke at 20 s.
        fader.SetFadeInDuration(0.5f);
        fader.SetFadeOutDuration(0.5f);
        fader.FadeOut(null);

        AudioManager.Instance.PlayEvent("sonar", true);

        // Invoke calls by name, so OnBaseViewLeave runs viewLifeTime seconds (20) after each
        // enable.
        Invoke("OnBaseViewLeave", viewLifeTime);

        // The frame rate is lowered here and restored by ResetFps in ShowTransmissionView.
        FpsManager.Instance.SetFps(20, 0.0f);

        // These setters store the team centre for the opacity and wireframe falloff effects; the
        // opacity centre is static and shared by every instance.
        SonarLocationOpacityManager.SetCenterPosition(npcTeamPositions[(int)teamPositionIdentifier]);

        WireframeFallof.SetCenterPosition(npcTeamPositions[(int)teamPositionIdentifier]);

        // Icon 0 lands anywhere in a square of half-width offsetMagnitude around the team centre
        // on x and z; y gets no offset.
        imageNpcIcon0.transform.position = npcTeamPositions[(int)teamPositionIdentifier] + new Vector3(Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]),
                                                                                                       0.0f,
                                                                                                       Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]));

        // Icon 1 is redrawn until it is more than offsetMagnitude from icon 0. For index 0 that
        // means offsets in [-8, 8] and a gap greater than 8.
        while (true) {

            Vector3 randomOffset = new Vector3(Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]),
                                                0.0f,
                                                Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]));

            imageNpcIcon1.transform.position = npcTeamPositions[(int)teamPositionIdentifier] + randomOffset;
            if ((imageNpcIcon0.transform.position - imageNpcIcon1.transform.position).magnitude > offsetMagnitude[(int)teamPositionIdentifier]) {
                break;
            }

        }

        // Icon 2 is redrawn until it clears both icon 0 and icon 1 by the same gap.
        while (true) {

            Vector3 randomOffset = new Vector3(Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]),
                                                0.0f,
                                                Random.Range(-offsetMagnitude[(int)teamPositionIdentifier], offsetMagnitude[(int)teamPositionIdentifier]));

            imageNpcIcon2.transform.position = npcTeamPositions[(int)teamPositionIdentifier] + randomOffset;
            if ((imageNpcIcon0.transform.position - imageNpcIcon2.transform.position).magnitude > offsetMagnitude[(int)teamPositionIdentifier]) {

                if ((imageNpcIcon1.transform.position - imageNpcIcon2.transform.position).magnitude > offsetMagnitude[(int)teamPositionIdentifier]) {
                    break;
                }
            }
        }


        // Removing the previous enable's offset before adding the new one keeps the pivot at its
        // base plus the current centre instead of piling up. For example, index 0 followed by
        // index 2 ends at base + (140, -84.75, 1).
        cameraPivot.transform.position -= prevCameraOffset;
        cameraPivot.transform.position += npcTeamPositions[(int)teamPositionIdentifier];
        prevCameraOffset = npcTeamPositions[(int)teamPositionIdentifier];

        // All three icons are placed first; dead NPCs are then only hidden, with 1 as the only
        // alive value.
        imageNpcIcon0.gameObject.SetActive(npc0Alive == 1);
        imageNpcIcon1.gameObject.SetActive(npc1Alive == 1);
        imageNpcIcon2.gameObject.SetActive(npc2Alive == 1);


        //-----

        if (unknownLifeformPresence[(int)teamPositionIdentifier]) {
            // Stopping first keeps a single alarm sequence if the view is re-enabled while one is
            // still running.
            StopCoroutineMasterAlarmEffect();
            coroutineMasterAlarmEffect = StartCoroutine(MasterAlarmEffect());
        }

        StartCoroutine(FaderEffect());
    }

    /// <summary>
    /// Timed alarm: a 1.25 s wait, then 20 lifeform toggles at 0.5 s with the lifeform sound at i =
    /// 0, 4, 8, 12, 16, then five alarm rounds of 15 half-second waits in total. It ends at 18.75
    /// s, just before FaderEffect at 18.9 s.
    /// </summary>
    IEnumerator MasterAlarmEffect()
    {
        masterAlarm.SetActive(false);
        unknownLifeform.transform.position = unknownLifeformPosition[(int)teamPositionIdentifier];

        yield return new WaitForSeconds(1.25f);

        sonarImpulseObject.SetActive(true);
        sonarImpulseAnimation.SetCenterPosition(unknownLifeformPosition[(int)teamPositionIdentifier]);


        // The 20 toggles are an even count, so the lifeform, hidden in OnEnable, is hidden again
        // when the loop ends.
        for (int i = 0; i < 20; i++) {

            if (i % 4 == 0) {
                AudioManager.Instance.PlaySfx("unknown_lifeform", true);
            }


            unknownLifeform.SetActive(!unknownLifeform.activeSelf);
            yield return new WaitForSeconds(0.5f);
        }

        // Each round turns masterAlarm on with the alarm sound and off again three lifeform
        // toggles later.
        AudioManager.Instance.PlaySfx("unknown_lifeform_alarm", true);

        masterAlarm.SetActive(true);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        yield return new WaitForSeconds(0.5f);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform", true);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        masterAlarm.SetActive(false);

        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform_alarm", true);

        masterAlarm.SetActive(true);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        yield return new WaitForSeconds(0.5f);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        yield return new WaitForSeconds(0.5f);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        
        masterAlarm.SetActive(false);

        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform_alarm", true);

        AudioManager.Instance.PlaySfx("unknown_lifeform", true);

        masterAlarm.SetActive(true);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        
        yield return new WaitForSeconds(0.5f);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        
        yield return new WaitForSeconds(0.5f);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        masterAlarm.SetActive(false);

        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform_alarm", true);

        masterAlarm.SetActive(true);


        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform", true);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);
        
        yield return new WaitForSeconds(0.5f);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        masterAlarm.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySfx("unknown_lifeform_alarm", true);

        masterAlarm.SetActive(true);
        
        
        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        yield return new WaitForSeconds(0.5f);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        yield return new WaitForSeconds(0.5f);


        AudioManager.Instance.PlaySfx("unknown_lifeform", true);

        unknownLifeform.SetActive(!unknownLifeform.activeSelf);

        masterAlarm.SetActive(false);

        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator FaderEffect()
    {
        // With the default 20 s lifetime, this kills the sonar loop and starts the fade-in at 18.9
        // s, 1.1 s before the exit.
        yield return new WaitForSeconds(viewLifeTime - 1.1f);

        AudioManager.Instance.KillEvent("sonar", -1.0f);
        fader.FadeIn(null);
    }


    /// <summary>
    /// Called by name from the Invoke in OnEnable.
    /// </summary>
    private void OnBaseViewLeave()
    {
        ShowTransmissionView();
    }

    private void ShowTransmissionView()
    {
        // Restores the frame rate lowered in OnEnable before switching away.
        FpsManager.Instance.ResetFps();

        // Deactivating the parent also deactivates this object, so OnDisable runs and kills the
        // lifeform sounds and the alarm coroutine.
        transform.parent.gameObject.SetActive(false);
        transmissionView.SetActive(true);


        EventManager.Instance.BroadcastEvent("OnBaseViewLeft");
    }
}
