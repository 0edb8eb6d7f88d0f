// The scenes' builders: each creates a scene's objects and components, wires the inspector fields
// that the scripts use, and gives the scene's buttons their listeners, as the scene files would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Scenes
{
    /// <summary>The first scene: the objects kept across scenes, and the intro.</summary>
    public const string First = "SceneStart";

    /// <summary>
    /// Each scene name is bound to its builder. First maps "SceneStart" to BuildStart, which builds
    /// the objects kept across scenes.
    /// </summary>
    public static void Register()
    {
        Player.RegisterScene(First, BuildStart);
        Player.RegisterScene("SceneLoading", BuildLoading);
        Player.RegisterScene("SceneBriefing", BuildBriefing);
        Player.RegisterScene("SceneLoadingSatlink", BuildLoadingSatlink);
        Player.RegisterScene("SceneMain", BuildMain);
    }

    // Helpers --------------------------------------------------------------------------------

    public static GameObject New(string name, Transform parent = null, bool active = true)
    {
        // The object is parented with worldPositionStays false, so it keeps its local defaults
        // under the parent.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        // Activity is set after parenting. Pass false for objects whose scripts should wait until
        // something activates them.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The component is added even when the object is inactive, and the component itself is
    /// returned.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return New(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Fills each public field of c that is still null with a new blank object of the field's
    /// type, a child of c's object named after the field: a GameObject (inactive), a component of
    /// the engine (on an active child), a game component (on an inactive child), or an empty list.
    /// </summary>
    public static T Fill<T>(T c) where T : Component
    {
        // Only public instance fields are handled. Fields already set are kept, so wiring done
        // beforehand survives. Field types other than GameObject, concrete components and List<>
        // are left null.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(c) != null)
            {
                continue;
            }
            Type t = f.FieldType;
            if (t == typeof(GameObject))
            {
                f.SetValue(c, New(f.Name, c.transform, false));
            }
            else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                // A type counts as "engine" only if it is declared in the same assembly as
                // GameObject. A component type from any other assembly gets an inactive child.
                bool engine = t.Assembly == typeof(GameObject).Assembly;
                GameObject go = New(f.Name, c.transform, engine);
                // A Transform cannot be added with AddComponent because every object already has
                // one, so the child's own transform is stored.
                f.SetValue(c, t == typeof(Transform) || t == typeof(RectTransform) ? go.transform : go.AddComponent(t));
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                // The list is created empty.
                f.SetValue(c, Activator.CreateInstance(t));
            }
        }
        // Returning c allows nesting, as in Fill(Add<T>(...)).
        return c;
    }

    public static GameObject Prefab(string name)
    {
        return Player.MakePrefab(new GameObject(name));
    }

    // The first scene ------------------------------------------------------------------------

    private static readonly string[] SfxClips =
    {
        "button_generic_positive", "decoding", "decoding_complete", "generic_notification", "got_mail",
        "image_change", "incoming_signal", "incoming_transmission", "interference", "interference_alarm",
        "open_briefing_message", "popup_appear", "reconstructing_signal", "signal_failure",
        "transmission_bioinfo_appear", "transmission_choice_appear", "transmission_fastforward",
        "transmission_gameover_appear", "transmission_make_choice", "transmission_npccomm_appear",
        "transmission_playercomm_appear", "transmission_privatechan_close", "transmission_privatechan_open",
        "transmission_rewind", "transmission_rewindbtn_click", "transmission_scroll_back",
        "transmission_sending_file", "transmission_sysmessage_appear", "transmission_timer_appear",
        "unknown_lifeform", "unknown_lifeform_alarm", "zarya"
    };

    private static readonly string[] EventClips =
    {
        "allalive_ending", "alldead_ending", "descent", "loading_satlink", "sonar", "waiting"
    };

    private static readonly string[] ScoreClips = { "briefing", "loading_unseed", "menu" };

    /// <summary>
    /// This count extends the lists below. The event list gets 6 clips plus mood0 to mood9, 16 in
    /// all. The score list gets 3 plus story0 to story9, 13 in all.
    /// </summary>
    private const int StoryTracks = 10;

    /// <summary>
    /// One clip is made per name, in the given order, so a list index matches the position of its
    /// name.
    /// </summary>
    private static List<AudioClip> Clips(IEnumerable<string> names)
    {
        return names.Select(n => new AudioClip(n, 3.0f)).ToList();
    }

    /// <summary>
    /// Every group is tied to the mixer that is passed in.
    /// </summary>
    private static AudioMixerGroup Group(AudioMixer mixer, string name)
    {
        return new AudioMixerGroup { name = name, audioMixer = mixer };
    }

    private static void BuildStart()
    {
        // These four get plain root objects and no DontDestroyOnLoad component here.
        foreach (Type kept in new[] { typeof(AppManager), typeof(TimersManager), typeof(FpsManager), typeof(SaveTrigger) })
        {
            New(kept.Name).AddComponent(kept);
        }
        // These keep themselves through the scene's DontDestroyOnLoad component.
        foreach (Type kept in new[] { typeof(DOTweenManager), typeof(GoogleAnalyticsManager), typeof(QualitySettingsManager) })
        {
            // The DontDestroyOnLoad component is added before the manager on each of these
            // objects.
            GameObject go = New(kept.Name);
            go.AddComponent<DontDestroyOnLoad>();
            go.AddComponent(kept);
        }

        // A single mixer backs every group assigned below.
        AudioMixer mixer = new AudioMixer { name = "Mixer" };
        AudioManager audio = Add<AudioManager>("AudioManager");
        audio.gameObject.AddComponent<DontDestroyOnLoad>();
        audio.sfxMixerParent = Group(mixer, "Sfx");
        audio.musicMixerParent = Group(mixer, "Music");
        audio.musicScoreMixerParent = Group(mixer, "MusicScore");
        // There is one sfx group, and two groups each for event and score music.
        audio.sfxMixers = new List<AudioMixerGroup> { Group(mixer, "Sfx1") };
        audio.musicEventMixers = new List<AudioMixerGroup> { Group(mixer, "MusicEvent1"), Group(mixer, "MusicEvent2") };
        audio.musicScoreMixers = new List<AudioMixerGroup> { Group(mixer, "MusicScore1"), Group(mixer, "MusicScore2") };
        audio.sfxList = Clips(SfxClips);
        audio.musicEventList = Clips(EventClips.Concat(Enumerable.Range(0, StoryTracks).Select(i => "mood" + i)));
        audio.musicScoreList = Clips(ScoreClips.Concat(Enumerable.Range(0, StoryTracks).Select(i => "story" + i)));
        // The player prefab keeps its AudioSource on a child object, not on itself.
        GameObject player = Prefab("AudioSourcePlayer");
        player.AddComponent<AudioSourcePlayer>();
        New("AudioSource", player.transform).AddComponent<AudioSource>();
        audio.audioSourcePlayerPrefab = player;

        GameObject canvas = New("Canvas");
        canvas.AddComponent<Canvas>();
        // The intro script sits on the canvas object. Its logo fields are objects, and their
        // canvas groups are added to those same objects.
        LoadSceneLoading intro = canvas.AddComponent<LoadSceneLoading>();
        intro.logoDeveloper = New("LogoDeveloper", canvas.transform);
        intro.logoPublisher = New("LogoPublisher", canvas.transform);
        intro.logoDeveloperCanvasGroup = intro.logoDeveloper.AddComponent<CanvasGroup>();
        intro.logoPublisherCanvasGroup = intro.logoPublisher.AddComponent<CanvasGroup>();
        intro.gameSplashCanvasGroup = Add<CanvasGroup>("GameSplash", canvas.transform);
        // All three groups start fully transparent.
        intro.logoDeveloperCanvasGroup.alpha = 0.0f;
        intro.logoPublisherCanvasGroup.alpha = 0.0f;
        intro.gameSplashCanvasGroup.alpha = 0.0f;

        // The store managers are built after the audio and intro objects, then the settings part.
        BuildStartStore();
        BuildStartSettings();
    }
}
