using System;
using UnityEngine;

/// <summary>
/// SoundController maneja la reproduccion y detencion del audio.
/// </summary>
public class SoundController : StateManager {
    #region "constants"
    public const int STATE_IDLE = 0;
    public const int STATE_DIE = 1;

    const float TOTAL_TIME_TROLL = 7.0f;
    #endregion

    #region variables
    private static SoundController _instance;

    /// <summary>
    /// Index 0 carries the looping theme melody; index 1 carries one-shot tunes and effects.
    /// </summary>
    private AudioSource[] m_sources;

    /// <summary>
    /// -1 matches no theme, so the first PlaySoundMelodyGame always assigns a clip.
    /// </summary>
    private int m_theme = -1;

    private float m_fadeSound;
    /// <summary>
    /// Overwritten by PlaySoundFXGroan and FadeMainMelody before any fade reads it.
    /// </summary>
    private float m_totalTimeToFade = 2.0f;
    /// <summary>
    /// Theme volume when the fade started; the fade goes down from it.
    /// </summary>
    private float m_volumeFade;
    #endregion



    //------------------------------------------------------------------------------------------------------------------
    private SoundController() {
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>SoundController en general</value>
    public static SoundController Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(SoundController)) as SoundController;
                if (_instance == null) {
                    // An object created here is not kept across scene loads until Init runs.
                    GameObject container = new GameObject();
                    container.name = "SoundController";
                    _instance = container.AddComponent(typeof(SoundController)) as SoundController;
                }
            }
            return _instance;
        }
    }

	/// <summary>
	/// Inicializacion del sonido del juego.
	/// </summary>
    public void Init() {
        // Runs once; later calls do nothing. Every method that touches m_sources needs Init first
        // or throws a null reference.
        if (m_sources == null) {
            m_sources = new AudioSource[2];
            m_sources[0] = gameObject.AddComponent<AudioSource>();
            m_sources[1] = gameObject.AddComponent<AudioSource>();
            gameObject.AddComponent<AudioListener>();
            DontDestroyOnLoad(gameObject);
            ChangeState(STATE_IDLE);
        }
    }

    public void Destroy() {
        // Removes both audio sources and the listener; the next Instance call builds a fresh
        // object that needs Init again.
        Destroy(_instance.gameObject);
        _instance = null;
    }

    /// <summary>
    /// Stops all sounds.
    /// </summary>
    public void StopAllSounds() {
        for (int i = 0; i < m_sources.Length; i++) {
            m_sources[i].Stop();
        }
    }

	/// <summary>
	/// Actualiza el estado del sonido de acuerdo al los ajustes
	/// </summary>
    public void UpdateStateSound() {
        // With sound off, the call below restarts the theme at volume 0, so turning sound back on
        // only needs a volume change.
        if (!Global.Sound) {
            StopAllSounds();
        }
        this.PlaySoundMelodyGame();
    }

    /// <summary>
    /// Reproduce la melodia durante el juego
    /// </summary>
    /// <returns>True si un nuevo audio a sido reproducido</returns>
    public bool PlaySoundMelodyGame() {
        bool ret = false;
        // Si no coinciden cambio en el sonido
        if (GameLevelManager.Instance.Theme != m_theme) {
            ret = true;
            m_theme = GameLevelManager.Instance.Theme;

            m_sources[0].Stop();
            // A theme outside 0 to 3 leaves the previous clip, or none on the first call, in
            // place.
            switch (m_theme) {
                case 0:
                    m_sources[0].clip = WorldEngine.Instance.gameMelodyDesert;
                    break;
                case 1:
                    m_sources[0].clip = WorldEngine.Instance.gameMelodyForest;
                    break;
                case 2:
                    m_sources[0].clip = WorldEngine.Instance.gameMelodyCave;
                    break;
                case 3:
                    m_sources[0].clip = WorldEngine.Instance.gameMelodyTemple;
                    break;
            }
            m_sources[0].loop = true;
        }

        // Also restarts the theme after Win, Lose or StopAllSounds stopped it.
        if (!m_sources[0].isPlaying) {
            m_sources[0].Play();
        }

        if (Global.Sound == true) {
            m_sources[0].volume = 0.4f;
        }
        else {
            m_sources[0].volume = 0f;
        }
        return ret;
    }

    /// <summary>
    /// Reproduce la melodia de victoria en el juego.
    /// </summary>
    public void PlaySoundMelodyWin() {
        if (!Global.Sound) {
            return;
        }
        // Stops the theme as well, so it stays silent until PlaySoundMelodyGame runs again.
        StopAllSounds();
        // Volume is per source, so it also changes effects still playing from earlier PlayOneShot
        // calls.
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameMelodyWin);
    }

    /// <summary>
    /// Reproduce la melodia de perdida en el juego.
    /// </summary>
    public void PlaySoundMelodyLose() {
        if (!Global.Sound) {
            return;
        }
        StopAllSounds();
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameMelodyLose);
    }

    /// <summary>
    /// Reproduce el sonido alerted en el juego.
    /// </summary>
    public void PlaySoundAlerted() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 0.3f;
        // Range over ints excludes 100, giving 0 to 99, so each clip has an even chance.
        if (UnityEngine.Random.Range(0, 100) < 50) {
            m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXAlerted1);
        }
        else {
            m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXAlerted2);
        }
    }

    /// <summary>
    /// Reproduce el sonido treasureGold en el juego.
    /// </summary>
    public void PlaySoundTreasureGold() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXTreasureGold);
    }

    /// <summary>
    /// Reproduce el sonido de selecion del juego.
    /// </summary>
    public void PlaySoundSelection() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 0.5f;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXSelection);
    }

    /// <summary>
    /// Reproduce el sonido treasureSpecial en el juego.
    /// </summary>
    public void PlaySoundTreasureSpecial() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXTreasureSpecial);
    }

    /// <summary>
    /// Reproduce el sonido challengeDone en el juego.
    /// </summary>
    public void PlaySoundChallengeDone() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXChallengeComplete);
    }

    /// <summary>
    /// Reproduce el sonido del switch.
    /// </summary>
    public void PlaySoundSwitch() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXSwitch);
    }

    /// <summary>
    /// Reproduce el sonido del teletransporte.
    /// </summary>
    public void PlaySoundTeleport() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXTeleport);
    }

    /// <summary>
    /// Reproduce el sonido del romper las rocas.
    /// </summary>
    public void PlaySoundBreakRock() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXBreakRock);
    }
    public void PlaySoundFXCrackers() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXItemCrackers);
    }

    /// <summary>
    /// Funde la musica principal en 2.5 segundos.
    /// </summary>
    public void PlaySoundFXGroan() {
        if (!Global.Sound) {
            return;
        }
        // Plays no clip; it only starts a 2.5 second fade of the theme.
        m_totalTimeToFade = 2.5f;
        m_fadeSound = m_totalTimeToFade;
        m_volumeFade = m_sources[0].volume;
        ChangeState(STATE_DIE);
    }

    public void PlaySoundFXBomb() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXItemBomb);
    }

    /// <summary>
    /// Reproduce el sonido de cuandos los enemigos mueren en el juego.
    /// </summary>
    /// <param name="_type">Type.de enemigo</param>
    public void PlaySoundDeath(string _type) {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        // Match is case-sensitive; any other type plays nothing.
        switch (_type) {
            case "MINOTAUR":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathMinotaur);
                break;
            case "WARLOCK":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathWarlock);
                break;
            case "ORC":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathOrc);
                break;
            case "GHOST":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathGhost);
                break;
            case "SKELETON":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathSkeleton);
                break;
            case "WOLF":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathWolf);
                break;
            case "BOSS":
                m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXDeathBoss);
                break;
        }
    }

    /// <summary>
    /// Reproduce el sonido de patada o ataque contra el boss.
    /// </summary>
    public void PlaySoundFXAttackBoss() {
        if (!Global.Sound) {
            return;
        }
        m_sources[1].volume = 1;
        m_sources[1].PlayOneShot(WorldEngine.Instance.gameFXAttackBoss);
    }

    public void PlaySoundTroll() {
    }

    /// <summary>
    /// Funde la musica principal
    /// </summary>
    public void FadeMainMelody() {
        if (!Global.Sound) {
            return;
        }
        m_totalTimeToFade = 1.0f;
        m_fadeSound = m_totalTimeToFade;
        m_volumeFade = m_sources[0].volume;
        ChangeState(STATE_DIE);
    }

    /// <summary>
    /// Actualiza la musica en el tema del menu en la escena de inicio
    /// </summary>
    void Update() {
        // STATE
        switch (m_state) {
            case STATE_IDLE:
                // Reached only when m_fadeSound is still positive on entering idle. Keeps the
                // theme at 0.5 and fades index 1 over the last 2 seconds, e.g. 1.5 s left gives
                // volume 0.75, then restores both to 1.
                if (m_fadeSound > 0f) {
                    m_sources[0].volume = 0.5f;
                    m_fadeSound -= Time.deltaTime;
                    if (m_fadeSound <= 2f) {
                        m_sources[1].volume = m_fadeSound / 2f;
                    }

                    if (m_fadeSound <= 0f) {
                        m_sources[1].Stop();
                        m_sources[1].volume = 1f;
                        m_sources[0].volume = 1f;
                    }
                }
                break;
            case STATE_DIE:
                if (m_fadeSound > 0f) {
                    m_fadeSound -= Time.deltaTime;
                    // Example: from 0.4, total 2.5 with 1.0 left gives theme volume 0.16. Update never
                    // leaves STATE_DIE; PlaySoundMelodyGame sets the volume directly.
                    if (m_fadeSound <= m_totalTimeToFade) {
                        m_sources[0].volume = m_volumeFade * m_fadeSound / m_totalTimeToFade;
                    }
                }
                break;
        }
    }
}
