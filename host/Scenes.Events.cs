// The story's events and cutscenes in "SceneMain", built for the transmission view: the alarm and
// its done banner, the transmission's camera rig with the moon and the two relays on their paths,
// the telemetry panel, the descent and post-descent views and the base view (sonar).
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The relays' orbit: a circle around the moon whose far side the transmission hands over at
    /// (z -8 rising to the second relay, -6.5 falling back to the first); its centre sits between
    /// those marks, so each relay holds the link for about half a turn.
    /// </summary>
    private const float RelayPathRadius = 10.0f;
    private const float RelayPathCentreZ = -7.25f;
    private const float RelayVelocityRadians = 0.1f;
    private const float RelayStartAngleRadians = 5.0f;

    /// <summary>The descent's camera path, in world space, over the view's 20 seconds.</summary>
    private static readonly Vector3[] DescentPath =
    {
        new Vector3(12000.0f, 6000.0f, 0.0f), new Vector3(13000.0f, 3000.0f, 15000.0f), new Vector3(13900.0f, 900.0f, 29000.0f)
    };

    private const int AltimeterDrumLabels = 3;

    public static void BuildEvents(TransmissionViewManager tvm)
    {
        Transform root = tvm.transform;
        Transform canvas = tvm.transmissionViewCanvas.transform;
        GameObject transmissionView = root.parent.gameObject;

        // The alarm over the transmission: its blinking text and the banner after the first ones.
        AlarmProblemManager alarm = Add<AlarmProblemManager>("AlarmProblem", canvas, false);
        alarm.notificationCanvasGroup = alarm.gameObject.AddComponent<CanvasGroup>();
        alarm.fade = Add<Image>("AlarmFade", alarm.transform);
        alarm.alarmText = Add<TextMeshProUGUI>("AlarmText", alarm.transform);
        tvm.alarmProblem = alarm.gameObject;
        tvm.alarmProblemDone = New("AlarmProblemDone", canvas, false);
        Add<Image>("AlarmProblemDoneImage", tvm.alarmProblemDone.transform);

        BuildTransmissionScene(tvm);

        tvm.descentView = Replace(tvm.descentView, BuildDescentView(transmissionView));
        tvm.baseView = Replace(tvm.baseView, BuildBaseView(transmissionView));

        // After the descent: the three operations, faded in and out over the transmission.
        PostDescentViewManager post = Add<PostDescentViewManager>("PostDescentView", canvas, false);
        post.unseedLogo = Add<Image>("UnseedLogo", post.transform).gameObject;
        post.operation1 = WordedImage("Operation1", post.transform, "operation1").gameObject;
        post.operation2 = WordedImage("Operation2", post.transform, "operation2").gameObject;
        post.operation3 = WordedImage("Operation3", post.transform, "operation3").gameObject;
        tvm.postDescentView = Replace(tvm.postDescentView, post.gameObject);
        tvm.postDescentViewCanvasGroup = post.gameObject.AddComponent<CanvasGroup>();
        tvm.postDescentViewManager = post;
    }

    // An image whose art carries words: it starts on the English art (Resources/) and follows the
    // language.
    private static Image WordedImage(string name, Transform parent, string art)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = new Sprite { name = art + "_English@SD" };
        image.gameObject.AddComponent<LocalizationManagerImage>();
        return image;
    }

    // Drops a blank object that a generic Fill made for a field, for the one built here.
    private static GameObject Replace(GameObject blank, GameObject built)
    {
        if (blank != null && blank.GetComponents<Component>().Length == 1)
        {
            Object.Destroy(blank);
        }
        return built;
    }

    // The transmission's 3D scene: the camera rig (skybox cameras and light), the moon that turns
    // under it, the relays' paths around the moon and the telemetry panel whose flicker tints them.
    private static void BuildTransmissionScene(TransmissionViewManager tvm)
    {
        Transform root = tvm.transform;

        GameObject pivot = New("TransmissionCameraPivot", root);
        pivot.AddComponent<CameraRotationTransmissionView>();
        GameObject cameraObject = New("TransmissionCamera", pivot.transform, false);
        tvm.transmissionViewCamera = cameraObject.AddComponent<Camera>();
        tvm.imageEffectsTransmissionViewCameraVFX = cameraObject.AddComponent<ImageEffectsSelector>();
        TransmissionViewCameraManager cameraManager = cameraObject.AddComponent<TransmissionViewCameraManager>();
        cameraManager.imageEffectsTransmissionViewCameraVFX = tvm.imageEffectsTransmissionViewCameraVFX;
        cameraManager.transmissionLight = Add<Light>("TransmissionLight", cameraObject.transform);
        cameraManager.skyboxCamera = Add<Camera>("SkyboxCamera", cameraObject.transform);
        tvm.imageEffectsTransmissionViewCameraSkyboxVFX = cameraManager.skyboxCamera.gameObject.AddComponent<ImageEffectsSelector>();
        cameraManager.skyboxCameraOptimized = Add<Camera>("SkyboxCameraOptimized", cameraObject.transform);
        cameraManager.lrocsManager = tvm.lrocsManager;

        GameObject moon = New("Moon", root);
        tvm.moonRotation = moon.AddComponent<MoonRotationTransmissionView>();

        CanvasGroup telemetry = Add<CanvasGroup>("Telemetry", tvm.transmissionViewCanvas.transform);
        LROCSManager lrocs = tvm.lrocsManager;
        lrocs.telemetryCanvasFlicker = telemetry.gameObject.AddComponent<TelemetryCanvasFlicker>();
        lrocs.activePathColor = new Color(0.0f, 1.0f, 1.0f);
        lrocs.inactivePathColor = new Color(0.0f, 0.3f, 0.3f);
        lrocs.pathLroc2 = RelayPath("PathLroc02", tvm.transmissionViewCamera);
        lrocs.pathLroc3 = RelayPath("PathLroc03", tvm.transmissionViewCamera);
        lrocs.pathLroc2.color = lrocs.activePathColor;
        lrocs.pathLroc3.color = lrocs.inactivePathColor;
        Relay(tvm.lroc02Manager, lrocs.pathLroc2, RelayVelocityRadians);
        Relay(tvm.lroc03Manager, lrocs.pathLroc3, -RelayVelocityRadians);
        lrocs.gameObject.SetActive(true);
        cameraObject.SetActive(true);
        // The link starts on the first relay, as LROCSManager starts it.
        tvm.commonView.GetComponent<CommonViewManager>().logSatName.text = Strings.Instance.GetString("logsatnamelroc02");
    }

    private static WireframeCircle RelayPath(string name, Camera camera)
    {
        WireframeCircle path = Add<WireframeCircle>(name, null);
        path.transform.position = new Vector3(0.0f, 0.0f, RelayPathCentreZ);
        path.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        path.radius = RelayPathRadius;
        path.material = new Material();
        path.renderingCamera = camera;
        return path;
    }

    private static void Relay(LROCManager relay, WireframeCircle path, float velocityRadians)
    {
        relay.path = path;
        path.transform.SetParent(relay.transform.parent, true);
        relay.velocityRadians = velocityRadians;
        relay.startAngleRadians = RelayStartAngleRadians;
        // Placed where its path starts it, so its first move does not jump across the hand-over.
        relay.transform.position = path.transform.TransformPoint(new Vector3(RelayPathRadius * Mathf.Cos(RelayStartAngleRadians), RelayPathRadius * Mathf.Sin(RelayStartAngleRadians), 0.0f));
        relay.gameObject.SetActive(true);
    }

    // A full-screen view that the transmission hands over to: its root is what the transmission
    // shows, its manager sits on a child and hides the root when it leaves.
    private static T View<T>(string name) where T : MonoBehaviour
    {
        GameObject view = New(name, null, false);
        view.AddComponent<Canvas>();
        return Add<T>(name + "Manager", view.transform);
    }

    private static TextMeshProUGUI Gauge<T>(string name, Transform parent) where T : MonoBehaviour
    {
        TextMeshProUGUI text = Add<TextMeshProUGUI>(name, parent);
        text.gameObject.AddComponent<T>();
        return text;
    }

    private static GameObject BuildDescentView(GameObject transmissionView)
    {
        DescentViewManager descent = View<DescentViewManager>("DescentView");
        Transform view = descent.transform;
        descent.transmissionView = transmissionView;
        descent.fader = Fader("DescentFader", view);
        descent.target = Add<Image>("Target", view);
        descent.masterAlarm = New("MasterAlarm", view, false);
        Add<Image>("MasterAlarmImage", descent.masterAlarm.transform);

        // The landscape camera flies its path down to the site, with the glitches over it.
        GameObject cameraObject = New("LandscapeCamera", view);
        descent.landscapeCamera = cameraObject.AddComponent<Camera>();
        DOTweenPath path = cameraObject.AddComponent<DOTweenPath>();
        cameraObject.transform.position = DescentPath[0];
        path.wps = DescentPath.Skip(1).ToList();
        path.duration = 20.0f;
        path.easeType = Ease.Linear;
        cameraObject.AddComponent<AnimatedCameraDescentClipPlan>();
        cameraObject.AddComponent<ImageEffectsSelector>();
        cameraObject.AddComponent<DescentGlitchManager>();
        Wireframe landscape = Terrain("Landscape", view).AddComponent<Wireframe>();
        landscape.renderCamera = descent.landscapeCamera;
        landscape.lineMaterial = new Material();

        // The gauges.
        Transform gauges = New("Gauges", view).transform;
        AnimatedDescentAltimeterManager altimeter = Add<AnimatedDescentAltimeterManager>("AltimeterDrum", gauges, false);
        altimeter.descentCamera = descent.landscapeCamera;
        altimeter.altimeterHeightsList = Enumerable.Range(0, AltimeterDrumLabels).Select(i => Add<TextMeshProUGUI>("AltimeterHeight" + i, altimeter.transform)).ToList();
        altimeter.currentAltimeterHeight = Add<TextMeshProUGUI>("AltimeterCurrentHeight", gauges);
        altimeter.gameObject.SetActive(true);
        Gauge<AnimatedFuelManager>("Fuel", gauges);
        Gauge<AnimatedSpeedManager>("Speed", gauges);
        Gauge<AnimatedDistanceManager>("Distance", gauges);
        Gauge<AnimatedFluxDensity>("FluxDensity", gauges);
        Add<AnimatedOxygenManager>("Oxygen", gauges);
        Add<AnimatedTemperatureManager>("Temperature", gauges);
        AnimatedEngineManager engines = Add<AnimatedEngineManager>("Engines", gauges, false);
        engines.topLeftEngine = Add<Image>("TopLeftEngine", engines.transform);
        engines.topRightEngine = Add<Image>("TopRightEngine", engines.transform);
        engines.bottomLeftEngine = Add<Image>("BottomLeftEngine", engines.transform);
        engines.bottomRightEngine = Add<Image>("BottomRightEngine", engines.transform);
        engines.gameObject.SetActive(true);
        AnimatedHullManager hull = Add<AnimatedHullManager>("Hull", gauges, false);
        hull.hullNormal = Add<Image>("HullNormal", hull.transform);
        hull.hullDamaged = Add<Image>("HullDamaged", hull.transform);
        hull.hullCritical = Add<Image>("HullCritical", hull.transform);
        hull.gameObject.SetActive(true);

        return view.parent.gameObject;
    }

    // A ground of one square for the wireframes to draw.
    private static GameObject Terrain(string name, Transform parent)
    {
        GameObject terrain = New(name, parent);
        terrain.AddComponent<MeshFilter>().sharedMesh = new Mesh
        {
            vertices = new[] { new Vector3(-1.0f, 0.0f, -1.0f), new Vector3(1.0f, 0.0f, -1.0f), new Vector3(1.0f, 0.0f, 1.0f), new Vector3(-1.0f, 0.0f, 1.0f) },
            triangles = new[] { 0, 2, 1, 0, 3, 2 }
        };
        terrain.AddComponent<Renderer>();
        return terrain;
    }

    private static AnimatedSonarImpulse SonarImpulse(string name, Transform parent)
    {
        AnimatedSonarImpulse impulse = Add<AnimatedSonarImpulse>(name, parent, false);
        impulse.impulse1 = Add<Image>("Impulse1", impulse.transform);
        impulse.impulse2 = Add<Image>("Impulse2", impulse.transform);
        impulse.impulse3 = Add<Image>("Impulse3", impulse.transform);
        return impulse;
    }

    private static GameObject BuildBaseView(GameObject transmissionView)
    {
        BaseViewManager sonar = View<BaseViewManager>("BaseView");
        Transform view = sonar.transform;
        sonar.transmissionView = transmissionView;
        sonar.fader = Fader("BaseFader", view);

        sonar.cameraPivot = New("CameraPivot", view);
        sonar.geoemtryCamera = Add<Camera>("GeometryCamera", sonar.cameraPivot.transform);
        WireframeFallof ground = Terrain("Ground", view).AddComponent<WireframeFallof>();
        ground.renderCamera = sonar.geoemtryCamera;
        ground.lineMaterial = new Material();

        // The team's locations on the map, lit by their distance to the team.
        Transform locations = New("Locations", view).transform;
        for (int i = 0; i < 3; i++)
        {
            GameObject location = New("Location" + i, locations, false);
            location.AddComponent<Renderer>();
            location.AddComponent<SonarLocationOpacityManager>();
            location.SetActive(true);
        }

        sonar.imageNpcIcon0 = Add<Image>("NpcIcon0", view).gameObject;
        sonar.imageNpcIcon1 = Add<Image>("NpcIcon1", view).gameObject;
        sonar.imageNpcIcon2 = Add<Image>("NpcIcon2", view).gameObject;
        sonar.npcImpulseAnimation = SonarImpulse("NpcImpulse", view);
        sonar.npcImpulseObject = sonar.npcImpulseAnimation.gameObject;
        sonar.sonarImpulseAnimation = SonarImpulse("SonarImpulse", view);
        sonar.sonarImpulseObject = sonar.sonarImpulseAnimation.gameObject;
        sonar.unknownLifeform = New("UnknownLifeform", view, false);
        Add<Image>("UnknownLifeformImage", sonar.unknownLifeform.transform);
        sonar.masterAlarm = New("MasterAlarm", view, false);
        Add<Image>("MasterAlarmImage", sonar.masterAlarm.transform);

        return view.parent.gameObject;
    }
}
