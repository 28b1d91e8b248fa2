// Stand-in for the UMP (Universal Media Player) asset: a video renderer that renders nothing; it prints what plays and stops, keeps the position on the host's clock and reports the tracks of a plain stream.
using UnityEngine;
using UnityHost;

namespace UMP
{
    public class MediaTrackInfo
    {
        public MediaTrackInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class UniversalMediaPlayer : MonoBehaviour
    {
        public int intCounter, MS1intCounter, MS2intCounter, MS3intCounter, MS4intCounter;
        readonly MediaTrackInfo[] spuTracks = { new MediaTrackInfo("Disable") };
        readonly MediaTrackInfo[] audioTracks = { new MediaTrackInfo("Disable"), new MediaTrackInfo("Track 1") };
        MediaTrackInfo spuTrack, audioTrack;
        string playedPath;
        long positionMs;
        double since;
        bool playing;

        public UniversalMediaPlayer()
        {
            spuTrack = spuTracks[0];
            audioTrack = audioTracks[1];
        }

        public string Path { get; set; }

        public bool IsPlaying
        {
            get { return playing; }
        }

        // Milliseconds: advances with the host's clock while playing.
        public long Time
        {
            get { return playing ? positionMs + (long)((Engine.clock - since) * 1000) : positionMs; }
            set
            {
                positionMs = value;
                since = Engine.clock;
            }
        }

        public void Play()
        {
            long at = Path == playedPath ? Time : 0;
            playedPath = Path;
            playing = true;
            Time = at;
            Host.Print("play: " + Path);
        }

        public void Stop()
        {
            positionMs = Time;
            playing = false;
            Host.Print("stop: " + Path);
        }

        public MediaTrackInfo[] SpuTracks
        {
            get { return spuTracks; }
        }

        public MediaTrackInfo[] AudioTracks
        {
            get { return audioTracks; }
        }

        public MediaTrackInfo SpuTrack
        {
            get { return spuTrack; }
            set
            {
                spuTrack = value;
                Host.Print("subtitle track: " + value);
            }
        }

        public MediaTrackInfo AudioTrack
        {
            get { return audioTrack; }
            set
            {
                audioTrack = value;
                Host.Print("audio track: " + value);
            }
        }
    }
}
