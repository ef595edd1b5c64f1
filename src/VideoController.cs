using UnityEngine;

/// <summary>
/// ムービーを再生・停止させるスクリプト
/// </summary>
[RequireComponent(typeof(UnityEngine.Video.VideoPlayer))]
public class VideoController : MonoBehaviour
{
    /// <summary>
    /// 停止中か再生中かのフラグ
    /// </summary>
    bool isplaying;

    /// <summary>
    /// 再生速度
    /// </summary>
    float play_speed = 1f;

    string play_mode = "stop";
    
    /// <summary>
    /// 動画再生コンポーネント
    /// </summary>
    [SerializeField] UnityEngine.Video.VideoPlayer unity_video;

    //--------------------

    void Start()
    {
        // 一瞬だけ再生してすぐ一時停止(フレームをセット)
        unity_video.Play();
        unity_video.Pause();
    }

    /// <summary>
    /// The "forward", "back" and "reverse" modes move time by hand each fixed step; "play" relies
    /// on the VideoPlayer's own playback, so it is not stepped here.
    /// </summary>
    void FixedUpdate()
    {
        switch (play_mode)
        {
            case "back":
                Reverse();
                break;
            case "forward":
                Forward();
                break;
            case "reverse":
                Reverse();
                break;
            default:
                break;
        }
        if (isplaying)
        {
            // Stepping back ends at 0, any other mode at the clip length (or past it); either end
            // resets to stop at speed 1.
            bool backward = play_mode == "back" || play_mode == "reverse";
            if (backward ? unity_video.time <= 0 : unity_video.time >= unity_video.clip.length)
            {
                isplaying = false;
                play_mode = "stop";
                play_speed = 1f;
            }
        }
    }

    /// <summary>
    /// 通常再生します
    /// </summary>
    public void Play()
    {
        play_speed = 1f;
        isplaying = true;
        play_mode = "play";
        unity_video.Play();
    }

    /// <summary>
    /// 動画を戻します
    /// </summary>
    public void Back()
    {
        isplaying = true;
        unity_video.time = unity_video.clip.length;
        play_mode = "back";
    }

    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="speed">再生速度</param>
    public void PlayForward(float speed)
    {
        isplaying = true;
        play_speed = speed;
        play_mode = "forward";
    }

    /// <summary>
    /// 逆再生
    /// </summary>
    /// <param name="speed">再生速度</param>
    public void PlayReverse(float speed)
    {
        isplaying = true;
        play_speed = speed;
        play_mode = "reverse";
    }

    /// <summary>
    /// 一時停止
    /// </summary>
    public void Pause()
    {
        isplaying = false;
        play_mode = "pause";
        unity_video.Pause();
    }

    /// <summary>
    /// 停止(Play()で再生すると、最初から再生します)
    /// </summary>
    public void Stop()
    {
        play_speed = 1f;
        isplaying = false;
        play_mode = "stop";
        unity_video.Stop();
    }

    /// <summary>
    /// 再生フレームを進めます
    /// </summary>
    void Forward()
    {
        if (!isplaying) return;

        //タイムを速度分進める
        unity_video.time += Time.deltaTime * play_speed;
    }

    /// <summary>
    /// 再生フレームを戻します
    /// </summary>
    void Reverse()
    {
        if (!isplaying) return;

        //タイムを速度分戻す
        unity_video.time -= Time.deltaTime * play_speed;
    }
}
