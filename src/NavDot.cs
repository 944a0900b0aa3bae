/*
 * Grows or shrinks a dot's fill toward 0 or 1 at fillSpeed per second, so a speed of 4 fills it in
 * 0.25 s; Open jumps the scroll snap to index.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class NavDot : MonoBehaviour
{
	[SerializeField] private Transform fillTransform;
	[SerializeField] private float fillSpeed;
	[SerializeField] private HorizontalScrollSnap horizontalScrollSnap;
	private float target;
	private float _v;
	public int index;

	private float value
	{
		get { return _v; }
		set
		{
			_v = Mathf.Clamp01(value);
			fillTransform.localScale = Vector3.one * _v;
		}
	}

	public void Open()
	{
		horizontalScrollSnap.GoToScreen(index);
	}

	private void Awake()
	{
		target = 0;
		value = 0;
	}

	public void SetOpen(bool value)
	{
		target = value ? 1 : 0;
	}

	private void Update()
	{
		if (value != target)
		{
			// Clamping lands exactly on 0 or 1, so this equality test ends the motion.
			value += Mathf.Sign(target - value) * fillSpeed * Time.deltaTime;
		}
	}
}
