/*
 * Plays background music and sound effects from AudioSources assigned in the inspector, through a
 * single instance that persists across scenes. At Start it builds a pool of GameSound objects for
 * a set of effect types, each cloned from the matching inspector source, and then warms those
 * pools once. PlayFx first reclaims finished pooled sounds. It then plays a pooled copy, queued
 * with its start time, or falls back to the shared inspector source, spawning a temporary clone
 * when that source is busy. Background music tracks a single current source in _playingBG. A small
 * flag set records which setup steps are done.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// These are bit flags, so both setup steps can be recorded together: SetObjectPool is 1,
	/// CacheObject is 2, and both together are 3.
	/// </summary>
	[Flags]
	private enum SoundStat : int
	{
		None,

		SetObjectPool	= 1 << 0,
		CacheObject 	= 1 << 1,
	}

    public static SoundManager instance = null;

    public AudioSource BGM1;
    public AudioSource BGM2;
    public AudioSource BGMQUIZ;

    public AudioSource Jump;
    public AudioSource JumpHigh;

    public AudioSource Coin;

    public AudioSource Button;

    public AudioSource BuyAvatar;

    public AudioSource HitPig;
    public AudioSource Damage1;
    public AudioSource Damage2;

    public AudioSource Fall;

    public AudioSource ResultNewRecord;
    public AudioSource ResultPet;
    public AudioSource ResultRecoding;

    public AudioSource TakeAlphabet;
    public AudioSource TakeBerry;
    public AudioSource TakeBoost;
    public AudioSource TakeNinja;
    public AudioSource TakePet;
    public AudioSource TakeRocket;
    public AudioSource TakeOverwhelming;
    public AudioSource TakeGiant;
    public AudioSource TakeMagnet;

    public AudioSource SpikeDead;
    public AudioSource GhostDead;
    public AudioSource ShootShuriken;

    public AudioSource QuizCorrect;
    public AudioSource QuizIncorrect;
    public AudioSource QuizRoundSucc;
    public AudioSource QuizRoundFail;
    public AudioSource QuizAllRoundSucc;
    public AudioSource QuizMcBlah;
    
    /// <summary>
    /// Holds a combination of SoundStat bits. CreateFXPool and CachingObjects set it, and Start
    /// reads it to decide whether caching still has to run.
    /// </summary>
    private SoundStat _status;

    /// <summary>
    /// The background source currently treated as playing, or null. PlayBG compares against it to
    /// avoid restarting the same track.
    /// </summary>
    private AudioSource _playingBG;

    /// <summary>
    /// Holds one pool per effect type, filled only for the types that CreateFXPool maps to an
    /// inspector source.
    /// </summary>
    private Dictionary<JellyBubble.FX, CircularObjectPool<JellyBubble.GameSound>> _poolFXs;
    /// <summary>
    /// Holds pooled sounds in the order they were started; CheckPulledQueue returns them to their
    /// pools from the front.
    /// </summary>
    private CircularQueue<JellyBubble.GameSound> _fxQueue;
    /// <summary>
    /// Guards _fxQueue between the push in PlayFx and the drain in CheckPulledQueue.
    /// </summary>
    private object _eventQueueLock;

    /// <summary>
    /// The first instance keeps itself and runs Init. Any later copy destroys its GameObject and
    /// returns before DontDestroyOnLoad, so only the first one survives scene loads.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Init();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Start runs after Awake, so the dictionary and queue made in Init already exist here. Caching
    /// runs only when the pool step is recorded and caching is not.
    /// </summary>
    void Start()
    {
        CreateFXPool();

        if (IsSetObjectPool() == true && IsCacheObject() == false)
        {
            _fxQueue.Initialize(512);
            CachingObjects();
        }
    }

    /// <summary>
    /// Creates the pool map, the queue and the lock. Awake calls this only for the instance it
    /// keeps.
    /// </summary>
    void Init()
    {
        _poolFXs = new Dictionary<JellyBubble.FX, CircularObjectPool<JellyBubble.GameSound> >();
        _fxQueue = new CircularQueue<JellyBubble.GameSound>();
        _eventQueueLock = new object();
    }

    /// <summary>
    /// 효과음 오브젝트 풀 생성
    /// </summary>
    void CreateFXPool()
    {
        // Walks the FX values from Jump up to integer value 29, matching the bound that
        // FetchObject also checks. Values without a case below get no pool, so those effects
        // always play through GetAudioSource.
        JellyBubble.FX type = JellyBubble.FX.Jump;
        for (int count = 0; (int)type < 30; count++, type++)
        {
            AudioSource fx = null;

            switch (type)
            {
                case JellyBubble.FX.Coin: fx = Coin; break;
                case JellyBubble.FX.TakeAlphabet: fx = TakeAlphabet; break;
                case JellyBubble.FX.TakeBerry: fx = TakeBerry; break;
                case JellyBubble.FX.TakeBoost: fx = TakeBoost; break;
                case JellyBubble.FX.TakeNinja: fx = TakeNinja; break;
                case JellyBubble.FX.TakePet: fx = TakePet; break;
                case JellyBubble.FX.TakeRocket: fx = TakeRocket; break;
                case JellyBubble.FX.TakeOverwhelming: fx = TakeOverwhelming; break;
                case JellyBubble.FX.TakeGiant: fx = TakeGiant; break;
                case JellyBubble.FX.TakeMagnet: fx = TakeMagnet; break;
                case JellyBubble.FX.SpikeDead: fx = SpikeDead; break;
                case JellyBubble.FX.GhostDead: fx = GhostDead; break;
                case JellyBubble.FX.ShootShuriken: fx = ShootShuriken; break;
            }

            if (fx != null)
            {
                CircularObjectPool<JellyBubble.GameSound> pool = null;
                if (_poolFXs.TryGetValue(type, out pool) == false)
                {
                    pool = new CircularObjectPool<JellyBubble.GameSound>();
                    _poolFXs.Add(type, pool);
                }

                // The template sits at the origin and is kept across scene loads. Its AudioSource
                // copies only the clip, distances, volume and pitch from the inspector source, so
                // every other setting stays at its AudioSource default.
                JellyBubble.GameSound gs = new JellyBubble.GameSound();
                gs.Type = BaseObject.ObjectType.Sound;
                gs.FxType = type;
                gs.Position.Set(0.0f, 0.0f, 0.0f);
                gs.Object = new GameObject();
                gs.Object.transform.position = gs.Position.Vec;
                gs.Object.hideFlags = HideFlags.DontSave;

                DontDestroyOnLoad(gs.Object);

                AudioSource source = gs.Object.AddComponent<AudioSource>();
                source.clip = fx.clip;
                source.minDistance = fx.minDistance;
                source.maxDistance = fx.maxDistance;
                source.volume = fx.volume;
                source.pitch = fx.pitch;

                pool.Initialize(gs, 5000);
            }
        }

        // This flag is recorded even when no inspector source was assigned, so Start still goes on
        // to caching.
        AddStat(SoundStat.SetObjectPool);
    }

    public bool IsSetObjectPool()
    {
        return IsStatOn(SoundStat.SetObjectPool);
    }

    public bool IsCacheObject()
    {
        return IsStatOn(SoundStat.CacheObject);
    }

    /// <summary>
    /// 사운드 개체 캐싱(효과음만 있음!)
    /// </summary>
    public void CachingObjects()
    {
        // For each FX value, the loop fetches counts[j] sounds and returns the whole batch before
        // moving on, so every fetch in a batch draws while none has been pushed back. For example,
        // entry 2 takes 65 sounds of FX value 2, and entries of zero are skipped.
        BetterList<BaseObject> list = new BetterList<BaseObject>();
        int count;

        int[] counts = 
        {
            0, 0, 65, 0, 0,
            0, 0, 0, 0, 0,
            0, 0, 9, 9, 9,
            9, 9, 9, 9, 9,
            9, 9, 9,
            17,
        };

        int type = 0;
        // type and j both start at 0 and advance together, so counts is indexed by FX integer
        // value. indexMax must not exceed the 24 entries in counts.
        int indexMax = 24;

        for (int i = type, j = 0; i < indexMax; ++i, ++j)
        {
            list.Clear();

            for (count = 0; count < counts[j]; ++count)
            {
                JellyBubble.GameSound _sound = (JellyBubble.GameSound)FetchObject((JellyBubble.FX)i);
                _sound.Type = BaseObject.ObjectType.Sound;
                _sound.FxType = (JellyBubble.FX)i;
                list.Add(_sound);
            }

            for (count = 0; count < list.size; ++count)
            {
                ReturnObject(list[count]);
            }
        }

        AddStat(SoundStat.CacheObject);
    }

    /// <summary>
    /// Returns the front sound of the type's pool. It returns null when the type is outside 0–29,
    /// when the type has no pool, when the grabbed object or its GameObject is null, or when its
    /// AudioSource is still playing.
    /// </summary>
    public BaseObject FetchObject(JellyBubble.FX type)
    {
        BaseObject _bo = null;
        CircularObjectPool<JellyBubble.GameSound> pool = null;

        if (type >= 0 && (int)type < 30 && _poolFXs.TryGetValue(type, out pool) == true)
        {
            _bo = pool.GrabFront();
        }

        if (_bo != null && _bo.Object != null)
        {
            AudioSource audio = _bo.Object.GetComponent<AudioSource>();
            if (audio.isPlaying == false)
                return _bo;
        }
            

        return null;
    }

    public void ReturnObject(BaseObject bo)
    {
        // Uses an exact type check, so null and every other BaseObject type, including any
        // subclass of GameSound, are ignored.
        if (bo == null || bo.GetType() != typeof(JellyBubble.GameSound))
        {
            return;
        }

        CircularObjectPool<JellyBubble.GameSound> pool;
        JellyBubble.GameSound sound = (JellyBubble.GameSound)bo;

        if (_poolFXs.TryGetValue(sound.FxType, out pool) == true)
        {
            // DontSave is restored before the sound goes back to its pool. A sound whose FxType
            // has no pool is dropped without being stored.
            sound.Object.hideFlags = HideFlags.DontSave;
            pool.PushBack(sound);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// 효과음 재생이 완료된 객체들 처리 : Update에서 처리
    /// </summary>
    void CheckPulledQueue()
    {
        // Pops from the front only while the front sound has run longer than its AudioSource
        // playback position and has stopped. The first sound still busy ends the pass, so finished
        // sounds behind it wait. For example, TagTime 10.0, Time.time 10.5 and GameAudio.time 0.3
        // give 0.5 > 0.3, so if that sound has stopped it is returned to its pool and popped.
        lock (_eventQueueLock)
        {
            while (_fxQueue.Empty() == false)
            {
                JellyBubble.GameSound sound = _fxQueue.Front();
                float playTime = Time.time - sound.TagTime;

                if (playTime > sound.GameAudio.time)
                {
                    if (sound.GameAudio.isPlaying == false)
                    {
                        ReturnObject(sound);
                        _fxQueue.Pop();
                    }
                    else
                        break;
                }
                else
                    break;
            }
        }
    }

    /// <summary>
    /// Maps each effect value to its inspector field. Values with no match, and fields left
    /// unassigned, give null, which callers treat as nothing to play.
    /// </summary>
    AudioSource GetAudioSource(JellyBubble.FX clip)
    {
        AudioSource temp = null;

        if (clip == JellyBubble.FX.Jump) temp = Jump;
        else if (clip == JellyBubble.FX.JumpHigh) temp = JumpHigh;
        else if (clip == JellyBubble.FX.Coin) temp = Coin;
        else if (clip == JellyBubble.FX.Button) temp = Button;
        else if (clip == JellyBubble.FX.BuyAvatar) temp = BuyAvatar;
        else if (clip == JellyBubble.FX.HitPig) temp = HitPig;
        else if (clip == JellyBubble.FX.Damage1) temp = Damage1;
        else if (clip == JellyBubble.FX.Damage2) temp = Damage2;
        else if (clip == JellyBubble.FX.Fall) temp = Fall;
        else if (clip == JellyBubble.FX.ResultNewRecord) temp = ResultNewRecord;
        else if (clip == JellyBubble.FX.ResultPet) temp = ResultPet;
        else if (clip == JellyBubble.FX.ResultRecoding) temp = ResultRecoding;
        else if (clip == JellyBubble.FX.TakeAlphabet) temp = TakeAlphabet;
        else if (clip == JellyBubble.FX.TakeBerry) temp = TakeBerry;
        else if (clip == JellyBubble.FX.TakeBoost) temp = TakeBoost;
        else if (clip == JellyBubble.FX.TakeNinja) temp = TakeNinja;
        else if (clip == JellyBubble.FX.TakePet) temp = TakePet;
        else if (clip == JellyBubble.FX.TakeRocket) temp = TakeRocket;
        else if (clip == JellyBubble.FX.TakeOverwhelming) temp = TakeOverwhelming;
        else if (clip == JellyBubble.FX.TakeGiant) temp = TakeGiant;
        else if (clip == JellyBubble.FX.TakeMagnet) temp = TakeMagnet;
        else if (clip == JellyBubble.FX.SpikeDead) temp = SpikeDead;
        else if (clip == JellyBubble.FX.GhostDead) temp = GhostDead;
        else if (clip == JellyBubble.FX.ShootShuriken) temp = ShootShuriken;
        else if (clip == JellyBubble.FX.QuizCorrect) temp = QuizCorrect;
        else if (clip == JellyBubble.FX.QuizIncorrect) temp = QuizIncorrect;
        else if (clip == JellyBubble.FX.QuizRoundSucc) temp = QuizRoundSucc;
        else if (clip == JellyBubble.FX.QuizRoundFail) temp = QuizRoundFail;
        else if (clip == JellyBubble.FX.QuizAllRoundSucc) temp = QuizAllRoundSucc;
        else if (clip == JellyBubble.FX.QuizMcBlah) temp = QuizMcBlah;

        return temp;
    }

    /// <summary>
    /// Does nothing when there is no user or when sound effects are muted.
    /// </summary>
    public void PlayFx(JellyBubble.FX clip, bool duplicate = true)
    {
        if (UserDataManager.instance.user == null || UserDataManager.instance.user.is_muteSound == true)
            return;

        // Finished pooled sounds are reclaimed first so that FetchObject can hand one back for
        // this call.
        CheckPulledQueue();

        AudioSource temp = null;

        // A pooled sound is queued and stamped with Time.time so that CheckPulledQueue can later
        // measure how long it has run. Without a pooled sound, the shared inspector source is
        // used.
        JellyBubble.GameSound sound = (JellyBubble.GameSound)FetchObject(clip);
        if (sound != null)
        {
            temp = sound.GameAudio;
            lock (_eventQueueLock)
            {
                _fxQueue.Push(sound);
            }
            sound.TagTime = Time.time;
        }
        else
        {
            temp = GetAudioSource(clip);
        }

        if (temp == null)
            return;

        // With duplicate true, a busy source is left alone and a throwaway "Sfx" object with the
        // same clip, distances, volume and pitch plays instead; it is destroyed after clip.length
        // seconds. With duplicate false, Play restarts the source from the beginning.
        if (duplicate == true && temp.isPlaying == true)
        {
            GameObject go = new GameObject("Sfx");
            go.transform.localPosition = temp.transform.localPosition;
            go.hideFlags = HideFlags.DontSave;

            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = temp.clip;
            source.minDistance = temp.minDistance;
            source.maxDistance = temp.maxDistance;
            source.volume = temp.volume;
            source.pitch = temp.pitch;
            source.Play();

            Destroy(go, temp.clip.length);
        }
        else
        {
            temp.Play();
        }
    }

    /// <summary>
    /// Stops only the inspector source, so pooled copies and Sfx clones started by PlayFx keep
    /// playing.
    /// </summary>
    public void StopFx(JellyBubble.FX clip)
    {
        AudioSource temp = GetAudioSource(clip);
        if (temp == null)
            return;

        if (temp.isPlaying == true)
        {
            temp.Stop();
        }
    }

    /// <summary>
    /// Returns when music is muted. Otherwise it starts the requested track only when nothing is
    /// marked as playing or a different track is. Asking for the current track again does not
    /// restart it.
    /// </summary>
    public void PlayBG(JellyBubble.BG clip)
    {
        if (UserDataManager.instance.user.is_muteBgm == true)
            return;

        AudioSource temp = null;

        if (clip == JellyBubble.BG.BGM_1) temp = BGM1;
        else if (clip == JellyBubble.BG.BGM_2) temp = BGM2;
        else if (clip == JellyBubble.BG.BGM_QUIZ) temp = BGMQUIZ;

        if (_playingBG == null)
        {
            temp.Play();
            _playingBG = temp;
        }
        else if (temp != _playingBG)
        {
			_playingBG.Stop ();
			temp.Play ();
			_playingBG = temp;
        }
    }

    /// <summary>
    /// Clearing _playingBG means the next PlayBG call starts even the same track again.
    /// </summary>
    public void StopBG()
    {
        if (_playingBG != null)
        {
            _playingBG.Stop();
        }

        _playingBG = null;
    }

    /// <summary>
    /// Lowers the volume in steps of one tenth of the starting volume and then stops the source.
    /// From 1.0, each step removes 0.1 and waits 2 × 0.1 = 0.2 seconds, about two seconds in total.
    /// </summary>
    IEnumerator FadeOut(AudioSource source)
    {
        float delta = source.volume / 10f;
        float fadeDuration = 2f;

        while (source.volume > 0)
        {
            source.volume -= delta;
            yield return new WaitForSeconds(fadeDuration * delta);
        }

        source.Stop();
    }

    /// <summary>
    /// Moves the volume in exactly ten equal steps toward the target. From 0.5 to 1.0, each step
    /// adds 0.05 and waits 2 × 0.05 = 0.1 seconds.
    /// </summary>
    IEnumerator VolumeFade(AudioSource source, float targetVolume)
    {
        float delta = (targetVolume - source.volume) / 10f;
        float fadeDuration = 2f;

        int cnt = 0;
        while (cnt < 10)
        {
            source.volume += delta;
            cnt++;
            yield return new WaitForSeconds(fadeDuration * delta);
        }
    }

    /// <summary>
    /// Fades only the track that is currently playing, and only when its volume differs from
    /// normVol by more than the epsilon constant. Requests for any other track are ignored.
    /// </summary>
    public void VolumeAdjust(JellyBubble.BG bgm, float normVol)
    {
        if (UserDataManager.instance.user.is_muteBgm == true)
            return;
        
        AudioSource temp = null;

        if (bgm == JellyBubble.BG.BGM_1) temp = BGM1;
        else if (bgm == JellyBubble.BG.BGM_2) temp = BGM2;
        else if (bgm == JellyBubble.BG.BGM_QUIZ) temp = BGMQUIZ;

        if (_playingBG != null && temp == _playingBG)
        {
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
            if (Mathf.Abs(temp.volume - normVol) > epsilon)
            {
                StartCoroutine(VolumeFade(temp, normVol));
            }
        }
    }

    /// <summary>
    /// Changes only the current track's volume, not its playback. Unmuting sets the volume to a
    /// full 1 rather than to any earlier level.
    /// </summary>
    public void SetMuted(bool muted)
    {
        if (muted == true)
        {
            if (_playingBG != null)
                _playingBG.volume = 0;
        }
        else
        {
            if (_playingBG != null)
                _playingBG.volume = 1;
        }
    }

    public void PlaySingle(AudioClip clip)
    {

    }

    int GetStat()
    {
        return (int)_status;
    }

    /// <summary>
    /// Returns true when any bit of checkStat is set, whereas IsStatMultiOn needs all of them. With
    /// _status 1, checking 3 is on here but not multi-on.
    /// </summary>
    bool IsStatOn(SoundStat checkStat)
    {
        return ((_status & checkStat) != 0) ? true : false;
    }

    bool IsStatMultiOn(SoundStat checkStat)
    {
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    void AddStat(SoundStat add)
    {
        _status |= add;
    }

    void RemoveStat(SoundStat del)
    {
        _status &= ~del;
    }

    void ResetStat()
    {
        _status = SoundStat.None;
    }
}
