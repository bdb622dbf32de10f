/*
 * Acts as a persistent singleton that spawns one AudioSource object per sound from two prefabs and
 * parents each to itself: looping background tracks and one-shot effects. Background sources are
 * returned to callers, who stop them with DestroyBGSound, and those flagged in their parameters
 * are also destroyed when any scene unloads. Effect sources are tracked in a list, trimmed per
 * clip to a configured simultaneous count, and destroyed by a coroutine once playback ends.
 * IsSoundEnabled mutes individual sources, while SwitchAudioListenerMute zeroes the global
 * listener volume and stores the flag in GameControl.GameValues.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioPlayer : MonoBehaviour
{
	/// <summary>
	/// Assigned by the first instance to run Awake; later instances destroy themselves, so the
	/// first one keeps it.
	/// </summary>
	public static AudioPlayer Instance { get; private set; }

	[Header("BG sounds")]
	[SerializeField] private AudioClip mainMenuAC;
	[SerializeField] private BGSoundPlayParameters mainMenuPars;

	[SerializeField] private AudioClip levelAC;
	[SerializeField] private BGSoundPlayParameters levelPars;

	[SerializeField] private AudioClip intenseSoundForLevelAC;
	[SerializeField] private BGSoundPlayParameters intenseSoundForLevelPars;

	[SerializeField] private AudioClip pauseMenuAC;
	[SerializeField] private BGSoundPlayParameters pauseMenuPars;

	[Header("Single sounds")]
	[SerializeField] private AudioClip blockAppearAC;
	[SerializeField] private SoundPlayParameters blockAppearPars;

	[SerializeField] private AudioClip blockDropAC;
	[SerializeField] private SoundPlayParameters blockDropPars;

	[SerializeField] private AudioClip clickBtnAC;
	[SerializeField] private SoundPlayParameters clickBtnPars;

	[SerializeField] private AudioClip blockWrongPlacingAC;
	[SerializeField] private SoundPlayParameters blockWrongPlacingPars;

	[SerializeField] private AudioClip layerClearingAC;
	[SerializeField] private SoundPlayParameters layerClearingPars;

	[SerializeField] private AudioClip levelCompleteAC;
	[SerializeField] private SoundPlayParameters levelCompletePars;

	[SerializeField] private AudioClip gameOverPopupAC;
	[SerializeField] private SoundPlayParameters gameOverPopupPars;

	[SerializeField] private AudioClip blockTakesItsPlaceAC;
	[SerializeField] private SoundPlayParameters blockTakesItsPlacePars;

	[SerializeField] private AudioClip alarmAC;
	[SerializeField] private SoundPlayParameters alarmPars;

	[SerializeField] private AudioClip blockMovingAC;
	[SerializeField] private SoundPlayParameters blockMovingPars;

	[SerializeField] private AudioClip undoRefreshBtnAC;
	[SerializeField] private SoundPlayParameters undoRefreshBtnPars;

	[SerializeField] private AudioClip blocksRespawnAC;
	[SerializeField] private SoundPlayParameters blocksRespawnPars;

	/// <summary>
	/// Both prefabs need an AudioSource component, because PlayBGSound and PlaySFXSound use the
	/// GetComponent result without a null check.
	/// </summary>
	public GameObject bgSoundPrefabAS;
	public GameObject sfxSoundPrefabAS;

	[Serializable]
	public class BGSoundPlayParameters
	{
		/// <summary>
		/// When true, PlayBGSound registers the source so DestroySoundsOnSceneTransition removes it
		/// on the next scene unload; otherwise it survives with this persistent object.
		/// </summary>
		public bool destroySoundOnSceneTransition;
		public float delayBeforePlaying;
		[Range(0, 1)] public float volume = 1;
		[Range(-3, 3)] public float pitch = 1;

		public void SetParametersToAudioSource(AudioSource aso)
		{
			aso.volume = volume;
			aso.pitch = pitch;
		}
	}

	[Serializable]
	public class SoundPlayParameters
	{
		public float delayBeforePlaying;
		/// <summary>
		/// How many sources playing this clip may exist at once, keeping the newest; 0 or less
		/// destroys even the one just started.
		/// </summary>
		public int maxSimultaneousInstancesAmount = 1;
	}

	private bool isSoundEnabled = true;

	public bool IsSoundEnabled
	{
		get { return isSoundEnabled; }
		set
		{
			isSoundEnabled = value;

			// Reaches every AudioSource in the loaded scenes, not only ones spawned here; sources
			// created later read isSoundEnabled when they are spawned.
			List<AudioSource> aSources = FindObjectsOfType<AudioSource>().ToList();
			aSources.ForEach(aso => {
				aso.mute = !isSoundEnabled;
			});
		}
	}

	private List<AudioSource> aSourcesDestroyedOnSceneChange = new List<AudioSource>();
	private List<AudioSource> aSourcesSFX = new List<AudioSource>();

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
		// The early return above keeps duplicates from subscribing; OnDestroy removes this
		// handler.
		SceneManager.sceneUnloaded += DestroySoundsOnSceneTransition;
	}

	private void OnDestroy()
	{
		SceneManager.sceneUnloaded -= DestroySoundsOnSceneTransition;
	}

	// Summary: Called from SceneManager.sceneUnloaded
	private void DestroySoundsOnSceneTransition(Scene oldScene)
	{
		// The null check covers sources already destroyed elsewhere, which Unity reports as null;
		// the entry is removed either way so the loop ends.
		while (aSourcesDestroyedOnSceneChange.Count > 0)
		{
			AudioSource aso = aSourcesDestroyedOnSceneChange[0];
			if (aso != null)
				Destroy(aso.gameObject);

			aSourcesDestroyedOnSceneChange.RemoveAt(0);
		}
	}

	public void DestroyBGSound(AudioSource aso)
	{
		if (aso != null)
		{
			if (aSourcesDestroyedOnSceneChange.Contains(aso))
				aSourcesDestroyedOnSceneChange.Remove(aso);

			Destroy(aso.gameObject);
		}
	}

	/// <summary>
	/// With spp null the prefab's volume and pitch stay, the source is not tied to scene unloads
	/// and it plays at once.
	/// </summary>
	private AudioSource PlayBGSound(AudioClip ac, BGSoundPlayParameters spp = null)
	{
		GameObject go = Instantiate(bgSoundPrefabAS);
		go.name = "BG Audio Source -- " + ac.name;
		go.transform.SetParent(transform);

		AudioSource aso = go.GetComponent<AudioSource>();
		aso.clip = ac;
		aso.loop = true;
		aso.mute = !isSoundEnabled;

		if (spp != null)
		{
			spp.SetParametersToAudioSource(aso);

			if (spp.destroySoundOnSceneTransition)
				aSourcesDestroyedOnSceneChange.Add(aso);
		}

		if (spp == null || spp.delayBeforePlaying == 0)
			aso.Play();
		else
			aso.PlayDelayed(spp.delayBeforePlaying);

		return aso;
	}

	public AudioSource PlayBGSound_Intense() { return PlayBGSound(intenseSoundForLevelAC, intenseSoundForLevelPars); }

	public AudioSource PlayBGSound_MainMenu() { return PlayBGSound(mainMenuAC, mainMenuPars); }
	public AudioSource PlayBGSound_Level() { return PlayBGSound(levelAC, levelPars); }
	public AudioSource PlayBGSound_PauseMenu() { return PlayBGSound(pauseMenuAC, pauseMenuPars); }

	private void PlaySFXSound(AudioClip ac, SoundPlayParameters spp = null)
	{
		GameObject go = Instantiate(sfxSoundPrefabAS);
		go.name = "SFX Audio Source -- " + ac.name;
		go.transform.SetParent(transform);

		AudioSource aso = go.GetComponent<AudioSource>();
		// Added before trimming so RemoveExcessSameSFXAC counts the new source as the newest of
		// its clip.
		aSourcesSFX.Add(aso);
		aso.playOnAwake = false;
		aso.clip = ac;
		aso.mute = !isSoundEnabled;

		bool sourceDestroyed = false;
		if (spp != null)
		{
			if (spp.delayBeforePlaying == 0)
				aso.Play();
			else
				aso.PlayDelayed(spp.delayBeforePlaying);

			RemoveExcessSameSFXAC(ac, spp.maxSimultaneousInstancesAmount);

			// A limit of 0 or less means the trim above destroyed this new source as well, so no
			// cleanup coroutine is started for it.
			if (spp.maxSimultaneousInstancesAmount <= 0)
				sourceDestroyed = true;
		}
		else
			aso.Play();

		if (!sourceDestroyed)
			StartCoroutine(DestroyGOAfterPlayingAudioClip(aso));
	}

	/// <summary>
	/// Walks the list from newest to oldest, keeping the first maxSameCount sources of this clip
	/// and destroying older ones; e.g. with limit 1 and two sources, the newest brings the count to
	/// 1 and is kept, the older raises it to 2, is removed and the count drops back to 1.
	/// </summary>
	private void RemoveExcessSameSFXAC(AudioClip ac, int maxSameCount)
	{
		int currSameSFXCount = 0;
		for (int i = aSourcesSFX.Count - 1; i >= 0; i--)
		{
			AudioSource aso = aSourcesSFX[i];
			if (aso.clip == ac)
			{
				currSameSFXCount++;
				if (currSameSFXCount > maxSameCount)
				{
					aSourcesSFX.Remove(aso);
					Destroy(aso.gameObject);
					currSameSFXCount--;
				}
			}
		}
	}

	private IEnumerator DestroyGOAfterPlayingAudioClip(AudioSource aso)
	{
		if (aso == null)
			yield break;

		// Ends once the source stops playing or has been destroyed, which Unity reports as null.
		yield return new WaitWhile(() => aso != null ? aso.isPlaying : false);

		// The trim may already have removed and destroyed this source; returning here avoids a
		// second Destroy.
		if (!aSourcesSFX.Contains(aso))
			yield break;

		aSourcesSFX.Remove(aso);
		Destroy(aso.gameObject);
	}

	public void PlaySound_BlockAppear() { PlaySFXSound(blockAppearAC, blockAppearPars); }
	public void PlaySound_BlockDrop() { PlaySFXSound(blockDropAC, blockDropPars); }
	public void PlaySound_ClickBtn() { PlaySFXSound(clickBtnAC, clickBtnPars); }
	public void PlaySound_BlockWrongPlacing() { PlaySFXSound(blockWrongPlacingAC, blockWrongPlacingPars); }
	public void PlaySound_LayerClearing() { PlaySFXSound(layerClearingAC, layerClearingPars); }
	public void PlaySound_LevelComplete() { PlaySFXSound(levelCompleteAC, levelCompletePars); }
	public void PlaySound_GameOverPopup() { PlaySFXSound(gameOverPopupAC, gameOverPopupPars); }
	public void PlaySound_BlockTakesItsPlace() { PlaySFXSound(blockTakesItsPlaceAC, blockTakesItsPlacePars); }
	public void PlaySound_Alarm() { PlaySFXSound(alarmAC, alarmPars); }
	public void PlaySound_BlockMoving() { PlaySFXSound(blockMovingAC, blockMovingPars); }
	public void PlaySound_UndoRefreshBtn() { PlaySFXSound(undoRefreshBtnAC, undoRefreshBtnPars); }
	public void PlaySound_BlocksRespawn() { PlaySFXSound(blocksRespawnAC, blocksRespawnPars); }

	public bool SwitchAudioListenerMute()
	{
		// This listener-level mute is separate from IsSoundEnabled and leaves each source's mute
		// flag untouched.
		bool newValue = !GameControl.GameValues.Mute;

		GameControl.GameValues.Mute = newValue;
		SetAudioListenerMute(newValue);
		return newValue;
	}

	public void SetAudioListenerMute(bool value)
	{
		// A listener volume of 0 silences all audio regardless of each source's settings.
		AudioListener.volume = value ? 0f : 1f;
	}
}
