/*
 * Awake stores the latest SoundManager in Instance; PlayVoice plays an empty clip named like
 * voice_1_3 through _voice.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioSource _voice;

    void Awake()
    {
        Instance = this;
    }

    //  ボイス素材は未収録：種類と番号で名前を付けた空のクリップ
    public void PlayVoice(int voiceType, int number)
    {
        _voice.clip = new AudioClip { name = "voice_" + voiceType + "_" + number };
        _voice.Play();
    }
}
