/*
 * Runs a mentor character's animation and draws its rendered texture in the GUI. Talk sets a
 * duration that Update counts down while the talk animation plays. After that, Update returns to
 * idle and cross-fades to a random idle clip every one or two seconds. DrawMentor re-activates the
 * object so that Update keeps running while the mentor is drawn.
 */
using UnityEngine;

public class Mentor : MonoBehaviour
{
	private static string[] idleAnims = { "idle_01", "idle_02", "idle_03" };

	public Texture mentorTexture;
	public Texture2D nonProFallback;
	public Animation mentorAnimation;

	private Vector2 size;
	private float talkDuration;
	private bool isTalking;
	private float idleTime;

	public Vector2 Size { get { return size; } }
	public bool IsTalking { get { return isTalking; } }

	private void OnEnable()
	{
		// The int overload excludes its upper bound, so the next idle change comes after 1 or 2
		// seconds.
		idleTime = Random.Range(1, 3);
	}

	private void Start()
	{
		size = new Vector2(mentorTexture.width, mentorTexture.height);
	}

	private void Update()
	{
		if (talkDuration > 0f)
		{
			if (!isTalking)
			{
				mentorAnimation.CrossFade("talk_01", 0.2f);
				isTalking = true;
			}

			talkDuration -= Time.deltaTime;
		}
		else
		{
			isTalking = false;

			if (idleTime > 0f)
			{
				idleTime -= Time.deltaTime;
			}
			else
			{
				int idleIndex = Random.Range(0, idleAnims.Length);
				mentorAnimation.CrossFade(idleAnims[idleIndex], 0.5f);
				idleTime = Random.Range(1, 3);
			}
		}
	}	
	
	public void DrawMentor(Rect rect)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		GUI.DrawTexture(rect, mentorTexture, ScaleMode.ScaleToFit, false);
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);

		if (!visible)
			isTalking = false;
	}

	public void Talk(float duration)
	{
		this.talkDuration = duration;
		// Zeroing idleTime makes an idle clip start at once when the talk time runs out.
		this.idleTime = 0f;
		this.isTalking = false;
	}
}
