/*
 * Plays named sound effects and vibration, using one AudioSource and a clip array assigned in the
 * Unity inspector. Callers pass one of the name constants. PlaySound finds the clip whose asset
 * name matches exactly, then either loops it on the source or fires it as a one-shot, and
 * ToggleSettings flags decide whether sound or vibration happens at all.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{
  public static SoundControl instance;
  [SerializeField]
  private AudioSource audioSource_1;
  [SerializeField]
    private AudioClip[] list_audios;
  
  #region sound domain 
  /// <summary>
  /// Each value must equal the asset name of an AudioClip in list_audios, including case, or
  /// PlaySound finds nothing and stays silent.
  /// </summary>
  public const string ALLIN = "allin";
  public const string BA = "ba";
  public const string BEER = "beer";
  public const string BET = "bet";
  public const string BINHLUNG = "binhlung";
  public const string BOMB = "bomb";
  public const string BUIAP = "buyIAP";
  public const string CARD_DEAL = "card_deal";
  public const string CHETMAYNE = "chetmayne";
  public const string CHIABAI = "chiabai";
  public const string CHIABAI2 = "chiabai2";
  public const string CLICK = "click";
  public const string CLOCKHURRY = "clockhurry";
  public const string CLOCKTICK = "clockTick";
  public const string COIN = "coin";
  public const string DANHBAI = "danhbai";
  public const string DODI = "dodi";
  public const string EGG = "egg";
  public const string FINISHED = "finished";
  public const string FOLD = "fold";
  public const string GAME_CALL = "game_call";
  public const string GOBUA = "gobua";
  public const string HAINE = "haine";
  public const string HAPHOM = "haphom";
  public const string HOAHONG = "hoahong";
  public const string KISS = "kiss";
  public const string KNOCK = "knock";
  public const string MAUBINH = "maubinh";
  public const string MAYHABUOI = "mayhabuoi";
  public const string MESSAGE = "message";
  public const string MOM = "mom";
  public const string MOVE_CHIP = "move_chip";
  public const string NEMXU = "nemxu";
  public const string NHAT = "nhat";
  public const string QUAY = "quay";
  public const string REMOVE = "remove";
  public const string SHAKING = "shaking";
  public const string SHAKINGHILO = "shakingHilo";
  public const string SHOW_CARD = "show_card";
  public const string SOBAI = "sobai";
  public const string THUADICUNG = "thuadicung";
  public const string TOMATO = "tomato";
  public const string U = "u";
  public const string UPBAI = "upbai";
  public const string WATER = "water";
  public const string WIN = "win";
  public const string XEPBAI = "xepbai";
  #endregion
  
  #region implment-func structer
  void Awake()
  {
    // The component whose Awake ran last becomes the shared instance; this object is not marked to
    // survive scene loads.
    instance = this;
  }

  void Start()
  {
    audioSource_1.rolloffMode = AudioRolloffMode.Linear;
    audioSource_1.volume = 1.0f;
  }

  private AudioClip getClipByName(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      return null;
    }
    // Linear scan with an exact, case-sensitive match; the first clip with that name wins, and
    // null comes back when nothing matches or the name is null or empty.
    for (int i = 0; i < list_audios.Length; i++)
    {
      if (name.Equals(list_audios[i].name))
      {
        return list_audios[i];
      }
    }
    return null;
  }

  public void PlaySound(string clip, bool isLoop = false)
  {
    // Nothing plays when SoundEnabled is off.
    if (ToggleSettings.SoundEnabled)
    {
      AudioClip audioClip = getClipByName(clip);
      if (audioClip != null)
      {
        if (isLoop)
        {
          // A looped clip replaces whatever clip the source held, so only one loop plays at a
          // time.
          audioSource_1.clip = audioClip;
          audioSource_1.loop = true;
          audioSource_1.Play();
        }
        else
        {
          // One-shots can overlap on the same source. Setting loop to false afterwards also stops
          // a running loop from repeating past its current pass.
          audioSource_1.PlayOneShot(audioClip);
          audioSource_1.loop = isLoop;
        }
      }
    }
  }

  public void StopSound()
  {
    StopAudioSource();
  }

  private void StopAudioSource()
  {
    if (audioSource_1.isPlaying)
    {
      audioSource_1.Stop();
    }
  }

  public void Vibrate()
  {
    // Vibration depends on VibrateEnabled, not SoundEnabled.
    if (ToggleSettings.VibrateEnabled)
    {
      Handheld.Vibrate();
    }
  }
  #endregion
}
