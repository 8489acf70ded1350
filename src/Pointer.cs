/*
 * Shows an on-screen pointer as a UI Image whose sprite follows its State, with an optional status
 * image that shares the same per-instance material copy. FlipX mirrors both images, GetMoveArea
 * turns the frame's corners into the area the pointer may move in, and the color and alpha setters
 * tint the material, the effect and the images.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Pointer : MonoBehaviour
{
	public Sprite normalSprite;
	[FormerlySerializedAs("clickedSprite")] public Sprite downSprite;
	public Sprite clampedSprite;

	public Image statusImage;

    private Image image;
	private Material pointerMaterial;

    private static Vector3[] _corners = new Vector3[4];

    public RectTransform frame;

    public int moveInset;

    public	enum State
	{
		None,
		Normal,
		Down,
		Clamped,
	}
	private State _state;
	public	State state
	{
		get { return _state; }
		set
		{
			// Assigning the current state does nothing, so sprites and visibility only change on a
			// real transition.
			if(_state == value)
			{
				return;
			}
			_state = value;
			switch(_state)
			{
				case State.Normal:
				{
					image.sprite = normalSprite;
					break;
				}
				case State.Down:
				{
					image.sprite = downSprite;
					break;
				}
				case State.Clamped:
				{
					image.sprite = clampedSprite;
					break;
				}
				// None, or any unlisted value, clears the sprite, which hides the image below.
				default:
				{
					image.sprite = null;
					break;
				}
			}

            image.enabled = image.sprite != null;

			if(statusImage != null)
			{
				// The status image needs both a sprite and a non-None state to show.
				statusImage.enabled = statusImage.sprite != null && _state != State.None;
			}
		}
	}

    [SerializeField]
    private bool flipX;

    [SerializeField]
    private ParticleSystem effect;

    void OnValidate()
    {
        FlipX = flipX;
    }

    void Awake()
    {
        image = GetComponent<Image>();
        // _state starts as None, so this assignment really runs and applies normalSprite.
        state = State.Normal;

        SetStatusSprite(null);

		// Copies the material so color changes affect only this pointer; OnDestroy destroys the
		// copy.
		pointerMaterial = new Material(image.material);
		image.material = pointerMaterial;
		if(statusImage != null)
		{
			statusImage.material = pointerMaterial;
		}
    }

    void OnDestroy()
    {
        Destroy(pointerMaterial);
    }

    public bool FlipX
    {
        get { return flipX; }
        set
        {
            flipX = value;

            var scale = transform.localScale;
            // Abs keeps repeated assignments stable: scale 2 becomes -2 when flipped and stays -2
            // if it is flipped again.
            scale.x = Mathf.Abs(scale.x) * (flipX ? -1 : 1);
            transform.localScale = scale;
			
			if(statusImage != null)
			{
				scale = statusImage.transform.localScale;
				scale.x = Mathf.Abs(scale.x) * (flipX ? -1 : 1);
            	statusImage.transform.localScale = scale;
			}
        }
    }

	private static Vector3 swap;

    public void GetMoveArea(int width, int height, ref Rect moveArea)
    {
        frame.GetWorldCorners(_corners);

        var pos = transform.position;

        // A negative world scale mirrors the corner order, so the swaps below bring corner 0 back
        // to bottom-left and corner 2 to top-right.
        bool flipx = transform.lossyScale.x < 0;
        bool flipy = transform.lossyScale.y < 0;

        for (int i = 0; i < 4; ++i)
        {
            _corners[i] = _corners[i] - pos;
        }

        if (flipx)
        {
            swap = _corners[0];
            _corners[0] = _corners[3];
            _corners[3] = swap;

            swap = _corners[1];
            _corners[1] = _corners[2];
            _corners[2] = swap;
        }
        
        if (flipy)
        {
            swap = _corners[0];
            _corners[0] = _corners[1];
            _corners[1] = swap;

            swap = _corners[2];
            _corners[2] = _corners[3];
            _corners[3] = swap;
        }

        var minCorner = (Vector2)_corners[0];
        var maxCorner = (Vector2)_corners[2];

        // The result is the range the pointer position may take so the frame stays within width by
        // height, shrunk by moveInset; a min corner offset of (-10,-20) with inset 5 gives xMin 15
        // and yMin 25.
        moveArea.xMin = (-minCorner.x + moveInset);
        moveArea.yMin = (-minCorner.y + moveInset);
        moveArea.xMax = (width - maxCorner.x - moveInset);
        moveArea.yMax = (height - maxCorner.y - moveInset);
    }

    public void SetStatusSprite(Sprite sprite)
    {
        if (statusImage != null && statusImage.sprite != sprite)
        {
            statusImage.sprite = sprite;
            statusImage.enabled = sprite != null && state != State.None;
        }
    }

    public void PlayEffect()
    {
        if (effect != null)
        {
            // Stopping first restarts the effect even if it is already playing.
            effect.Stop();
            effect.Play();
        }
    }

    public Color color
    {
        set
        {
            image.material.SetColor(ShaderProperyIDs._Color1, value);

            if (effect != null)
            {
                var main = effect.main;
                main.startColor = value;
            }
        }
    }

    public float alpha
    {
        set
        {
            var c = image.color;
            c.a = value;
            image.color = c;

            if (statusImage != null)
            {
                c = statusImage.color;
                c.a = value;
                statusImage.color = c;
            }
        }
    }
}
