// Stand-in for the sign-in services: Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), Google Play Games
// (GooglePlayGames, GooglePlayGames.BasicApi) and the maker's Game Center wrapper (LLGameCenterManager, Player).
// Nobody is signed in on this device: sign-in answers false, and scores and achievements are not accepted.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowLeaderboardUI();
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    // The local user of a service with no account on this device.
    internal class SignedOutUser : ILocalUser
    {
        private readonly string service;

        public SignedOutUser(string service)
        {
            this.service = service;
        }

        public bool authenticated
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Console.WriteLine("[social] " + service + " sign-in: no account on this device");
            callback?.Invoke(false);
        }

        public void Refuse(string what, Action<bool> callback)
        {
            Console.WriteLine("[social] " + service + " " + what + ": not signed in");
            callback?.Invoke(false);
        }
    }

    // Unity's own platform, active until a plug-in activates itself.
    public class Local : ISocialPlatform
    {
        private readonly SignedOutUser user;

        public Local() : this("local")
        {
        }

        protected Local(string service)
        {
            user = new SignedOutUser(service);
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ShowLeaderboardUI()
        {
            user.Refuse("leaderboard", null);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            user.Refuse("score " + score + " to " + board, callback);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            user.Refuse("achievement " + achievementID, callback);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Nobody signs in here, so saved games (the one setting the game makes) have nothing to save.
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : Local
    {
        private PlayGamesPlatform() : base("Google Play Games")
        {
        }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }
    }
}

// A Game Center friend of the signed-in player.
public class Player
{
}

// The maker's Game Center wrapper: friends of the signed-in player; nobody signs in here, so there are none.
public class LLGameCenterManager
{
    public static LLGameCenterManager Instance { get; } = new LLGameCenterManager();

    public Player[] Friends()
    {
        return Array.Empty<Player>();
    }
}
