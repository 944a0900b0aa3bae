/*
 * Steps through slides at playRate slides per second, wrapping at the end. Each step alternates:
 * the next sprite goes on image1 while image2 fades to transparent, or goes on image2 while it
 * fades back to opaque, each fade lasting one slide interval.
 */
using UnityEngine;
using UnityEngine.UI;

	public class Slideshow : MonoBehaviour {

		[SerializeField]
		private Sprite[] slides;

		[SerializeField]
		private Image image1;

		[SerializeField]
		private Image image2;

		[SerializeField]
		private float playRate;

		private float dFrame;
		private float dHalf;

		private float t = 0;

		private int currFrame;

		private bool use1 = true;

		void Start () {
			dFrame = 1f/playRate;
			dHalf = dFrame * 0.5f;
			currFrame = -1;
			NextFrame ();
		}

		void Update () {
			if(Time.time - t > dFrame)
			{
				NextFrame();
				t = Time.time;
			}
		}

		private void NextFrame()
		{
			currFrame++;

			currFrame = currFrame % slides.Length;

			if (use1)
			{
				image1.sprite = slides[currFrame];
				image2.CrossFadeAlpha(0f, dFrame, true);
			}
			else
			{
				image2.sprite = slides[currFrame];
				image2.CrossFadeAlpha(1f, dFrame, true);
			}

			use1 = !use1;
		}
	}
