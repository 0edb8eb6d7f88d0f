/*
 * Moves a marker along a WireframeCircle path by advancing an angle each frame, and shows it in an
 * active or inactive look with a looping glow. The static globalRadiansOffset is drawn once, on
 * the first Awake. Every instance then shifts its start angle by that same random amount in its
 * own direction of travel. UpdateScaled stores the z change of each move in deltaZ, which callers
 * read through GetDeltaZ.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LROCManager : MonoBehaviour {

    public Image activeImage;
    public Image inactiveImage;

    public Image glowImage;

	private const float mobileScale = 1.5f;
	private const float defaultScale = 1.25f;

	private static float globalRadiansOffset = -1;

	public float startAngleRadians = 0f;
	public float velocityRadians = 0.01f;

	private float deltaZ = -1f;

	public WireframeCircle path = null;

	void Awake() {
		if(LROCManager.globalRadiansOffset < 0f) {
			LROCManager.globalRadiansOffset = Utils.RandFloat(0f, 0.2f);
		}

		// Mathf.Sign gives 1 for zero, so a marker with zero velocity shifts forward. With
		// velocity -0.01 and an offset of 0.1, the start angle moves back by 0.1.
		startAngleRadians += Mathf.Sign(velocityRadians) * LROCManager.globalRadiansOffset;

		if(FeatureSet.MobilePlatform()) {
			gameObject.transform.localScale = new Vector3(mobileScale, mobileScale, 1f);
		}else{
			gameObject.transform.localScale = new Vector3(defaultScale, defaultScale, 1f);
		}
	}

	// Use this for initialization
	void Start () {
        
        Color c = glowImage.color;
        c.a = 0f;
        glowImage.color = c;

        // The glow alpha swings back and forth between 0 and 1, taking 0.35 s each way.
        glowImage.DOColor(new Color(c.r, c.g, c.b, 1f), 0.35f).SetEase(Ease.OutExpo).SetLoops(1000000, LoopType.Yoyo);
	}
	
	public bool IsActive() {
		return activeImage.gameObject.activeSelf;
	}

	public void Activate() {
		activeImage.gameObject.SetActive(true);
        glowImage.gameObject.SetActive(true);
        inactiveImage.gameObject.SetActive(false);
	}

	public void Deactivate() {
        activeImage.gameObject.SetActive(false);
        glowImage.gameObject.SetActive(false);
        inactiveImage.gameObject.SetActive(true);
	}
	
	public Vector3 GetPosition() {
		return gameObject.transform.position;
	}

	public void UpdateScaled(float _scale) {
		
		if(null != path) {

            // At the default 0.01 rad/s and a scale of 1, one full turn takes about 628 s.
            startAngleRadians += velocityRadians * Time.deltaTime * _scale;

            Vector3 newPos = path.GetPositionOnCircle(Utils.WrapAngle(startAngleRadians));
            deltaZ = newPos.z - gameObject.transform.position.z;
            gameObject.transform.position = newPos;
        }
	}

	// Update is called once per frame
	void Update () {
		UpdateScaled(1.0f);
	
	}

	public float GetDeltaZ() {
		return deltaZ;
	}

    private void KillTweens()
    {
        glowImage.DOKill();
    }

    private void OnDestroy()
    {
        KillTweens();
    }
}
