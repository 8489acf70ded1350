/*
 * Drives one row of a settings menu whose Type picks what it edits: music or sound volume, screen
 * resolution, fullscreen, vsync or anti-aliasing level. CreateContent reads the current value from
 * GameState, Screen or QualitySettings and sets the label, then UpdateContent renders the value
 * and enables the arrow buttons. OnLeft and OnRight step or toggle the value, re-render, and raise
 * changed with this row so listeners can read resolution, fullScreen, vSync or antiAliasing.
 * Volume rows write their level back to GameState whenever they render.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityDebugger;

public class PCSettings : PoolActive<PCSettings> {
	public enum Type { Music, SoundEffects, Resolution, Fullscreen, VSync, AntiAliasing }

	public Type type;
	public GameObject nameObject;
	public Button buttonLeft;
	public Button buttonRight;
	public GameObject content;
	public PCSettingsEvent changed;

	/// <summary>
	/// currentIndex is shared by the Resolution and AntiAliasing rows and indexes resolutions or
	/// antiAliasingOptions by type; maxIndex is the count of usable entries.
	/// </summary>
	private int currentIndex;
	private int minIndex;
	private int maxIndex;

	[HideInInspector]
	public int volume = 8;
	public int volumeBarCount = 10;
	public int volumeBarMargins = 80;

	[FormerlySerializedAsAttribute("audioLinePrefab")]
	public GameObject volumeLinePrefab;
	private Text[] volumeLines;
	private Resolution[] resolutions;
	[HideInInspector]
	public int[] antiAliasingOptions;

	public Resolution resolution {
		get {
			return resolutions.Length > 0 ? resolutions[currentIndex] : new Resolution();
		}
	}

	public bool fullScreen { get; private set; }
	public bool vSync { get; private set; }

	public int antiAliasing {
		get {
			return antiAliasingOptions[currentIndex];
		}
	}

	private Text nameText;
	private Text contentText;

	/// <summary>
	/// Marks that Start has run, so OnEnable can tell the first enable from later ones.
	/// </summary>
	private bool started = false;

	void Start() {

        if (nameObject != null) {
            nameText = nameObject.GetComponent<Text>();
        }

        if (content != null) {
            contentText = content.GetComponent<Text>();
        }

        // Must be set before CreateContent, which reads its length for the AntiAliasing row; it
        // replaces any serialized values.
        antiAliasingOptions = new int[] {0, 2, 4, 8};
        
        CreateContent();
        UpdateContent();

        if (buttonLeft != null) {
            buttonLeft.onClick.AddListener(OnLeft);
        }

        if (buttonRight != null) {
            buttonRight.onClick.AddListener(OnRight);
        }

        started = true;
	}

	override protected void OnEnable() {
		base.OnEnable();

        // Unity calls OnEnable before the first Start, when the Text references and option list
        // aren't set yet; later enables refresh the row from the current screen and quality state.
        if (!started) { return; }
		
		CreateContent();
		UpdateContent();
	}

	private void CreateContent() {
        if (content == null) { return; }

		RectTransform contentRectTransform = (RectTransform) content.transform ;
		float width = contentRectTransform.rect.width;

		switch (type) {
			case Type.Music:
                if (nameText != null) {
                    nameText.text = "Music Volume";
                }
                if (contentText != null) {
                    contentText.text = string.Empty;
                }
                volume = GameState.MusicVolume;
				CreateVolumeBar();
				break;
			case Type.SoundEffects:
               if (nameText != null) {
                    nameText.text = "Sounds Volume";
                }
                if (contentText != null) {
                    contentText.text = string.Empty;
                }
                volume = GameState.SFXVolume;
				CreateVolumeBar();
				break;
			case Type.Resolution:
				// The array is sized for every resolution, but only the first resIndex entries are
				// filled, and maxIndex limits stepping to those.
				Resolution[] all = Screen.resolutions;
				this.resolutions = new Resolution[all.Length];
				int resIndex = 0;
				for (int i = 0; i < all.Length; i++) {
					if (all[i].width / all[i].height <= 1f + Mathf.Epsilon) {
						this.resolutions[resIndex] = all[i];
						resIndex += 1;
					}
				}
				maxIndex = resIndex;

				Debugger.Log("Screen.width x Screen.height: " + Screen.width + " x " + Screen.height + " currentResolution: " + Screen.currentResolution, null);
                // Selects the entry matching the current window size; if none matches,
                // currentIndex keeps its previous value.
                for (int k = 0; k < maxIndex; k++) {
					if (resolutions[k].width == Screen.width && resolutions[k].height == Screen.height) {
						currentIndex = k;
						break;
					}
				}
                if (nameText != null) {
                    nameText.text = "Resolution";
                }
				break;
			case Type.Fullscreen:
				fullScreen = Screen.fullScreen;
                if (nameText != null) {
                    nameText.text = "Fullscreen";
                }
                break;
			case Type.VSync:
                vSync = (QualitySettings.vSyncCount > 0) ? true : false;
                if (nameText != null) {
                    nameText.text = "V Sync";
                }
                break;
			case Type.AntiAliasing:
				maxIndex = antiAliasingOptions.Length;
				// For example, with QualitySettings.antiAliasing at 4, currentIndex becomes 2; a
				// level not in the list leaves it unchanged.
				for (int j = 0; j < maxIndex; j++) {
					if (antiAliasingOptions[j] == QualitySettings.antiAliasing) {
						currentIndex = j;
						break;
					}
				}
                if (nameText != null) {
                    nameText.text = "Anti Aliasing";
                }
                break;
            default:
                break;
		}
	}

	private void CreateVolumeBar() {
		// Lines are built once and reused, so re-enabling or ResetContent doesn't duplicate them.
		if (volumeLines != null) { return; }
		RectTransform contentRectTransform = (RectTransform) content.transform ;
		float width = contentRectTransform.rect.width;
		// Lines spread evenly across the content width minus volumeBarMargins on each side. With
		// width 400, margin 80 and 10 lines, xMin is 120 and spacing is 240/9 ≈ 26.7, which places
		// the lines from -120 to 120.
		float xMin = width/2 - volumeBarMargins;
		float spacing = (width - 2*volumeBarMargins) / (volumeBarCount - 1);
		volumeLines = new Text[volumeBarCount];
		for (int i = 0; i < volumeBarCount; i++) {
			GameObject instance = GameObject.Instantiate(volumeLinePrefab, contentRectTransform);
			RectTransform lineRectTransform = (instance.transform as RectTransform);
			Vector2 half = new Vector2(0.5f, 0.5f);
			lineRectTransform.anchorMin = half;
			lineRectTransform.anchorMax = half;
			lineRectTransform.pivot = half;

            Vector3 pos = Vector3.zero;
            pos.x = -xMin + i * spacing;
			lineRectTransform.localPosition = pos;
			volumeLines[i] = instance.GetComponent<Text>();
		}
	}

    private void UpdateContent() {
        if (content == null) { return; }

        // Both buttons start enabled. Index rows narrow this at their ends and volume rows do so
        // in UpdateVolumeBar, while toggle rows keep both on.
        if (buttonLeft != null) {
            buttonLeft.interactable = true;
        }
        if (buttonRight != null) {
            buttonRight.interactable = true;
        }

        switch (type) {
            case Type.Music:
            case Type.SoundEffects:
                UpdateVolumeBar(volume);
                break;
            case Type.Resolution:
                if (contentText != null) {
                    contentText.text = resolutions[currentIndex].width + " x " + resolutions[currentIndex].height;
                }
                break;
            case Type.Fullscreen:
                if (contentText != null) {
                    contentText.text = fullScreen ? "On" : "Off";
                }
                break;
            case Type.VSync:
                if (contentText != null) {
                    contentText.text = vSync ? "On" : "Off";
                }
                break;
            case Type.AntiAliasing:
                int aAliasing = antiAliasingOptions[currentIndex];
                if (contentText != null) {
                    contentText.text = (aAliasing == 0) ? "Off" : aAliasing.ToString();
                }
                break;
            default:
                break;
        } 
        // For example, with four options and currentIndex 3, only the left button stays enabled.
        if ((type == Type.Resolution || type == Type.AntiAliasing) && buttonLeft != null && buttonRight != null) {
            buttonLeft.interactable = currentIndex > 0;
			buttonRight.interactable = currentIndex < maxIndex - 1;
        }
    }

	private void UpdateVolumeBar(int volume) {
        // The first line's colour supplies the RGB, so the prefab's tint is kept and only alpha
        // changes.
        Color colorFull = (volumeLines != null && volumeLines[0] != null) ? volumeLines[0].color : Color.white;
        Color colorHollow = colorFull;
		colorFull.a = 1;
		colorHollow.a = 0.3f;
		for (int i = 0; i < volumeBarCount; i++) {
			if (volumeLines[i] == null) { continue; }
			if (i < volume) {
				volumeLines[i].color = colorFull;
			} else {
				volumeLines[i].color = colorHollow;
			}
		}

        // Rendering also stores the level, so every step through OnLeft or OnRight persists it.
        switch (type) {
            case Type.Music:
                GameState.MusicVolume = volume;
                break;
            case Type.SoundEffects:
                GameState.SFXVolume = volume;
                break;
        }

		if (buttonLeft != null && buttonRight != null) {
			buttonLeft.interactable = volume > 0;
			// volume runs from 0 to volumeBarCount inclusive, so at 10 of 10 the right button is
			// disabled.
			buttonRight.interactable = volume < volumeBarCount;
		}
	}

	public void OnLeft() {
		switch (type) {
			case Type.Music:
			case Type.SoundEffects:
				volume = Mathf.Max(0, volume -= 1);
				break;
			case Type.Resolution:
			case Type.AntiAliasing:
				// Clamped so the index stays in range for the arrays that UpdateContent reads.
				currentIndex = Mathf.Max(minIndex, currentIndex - 1);
				break;
			case Type.Fullscreen:
				fullScreen = !fullScreen;
				break;
			case Type.VSync:
				vSync = !vSync;
				break;
            default:
                break;
		}
		UpdateContent();
        // Passing this lets listeners read whichever property this row's type edits.
        changed.Invoke(this);
	}

	public void OnRight() {
		switch (type) {
		case Type.Music:
		case Type.SoundEffects:
			// Caps volume at volumeBarCount, one past the last line index, so every line can be
			// filled.
			volume = Mathf.Min(volumeBarCount, volume += 1);
			break;
		case Type.Resolution:
		case Type.AntiAliasing:
			currentIndex = Mathf.Min(maxIndex - 1, currentIndex + 1);
			break;
		case Type.Fullscreen:
			fullScreen = !fullScreen;
			break;
		case Type.VSync:
			vSync = !vSync;
			break;
		default:
			break;
		}
		UpdateContent();
        changed.Invoke(this);
	}

	/// <summary>
	/// Re-reads the current value from its source and redraws the row and buttons.
	/// </summary>
	public void ResetContent() {
		CreateContent();
		UpdateContent();
	}
}
