// Stand-in for VoxelBusters GameServices (local user, leaderboards, achievements), NetworkConnectivity,
// Utility/RateMyApp and VoxelBusters.Utility.StringExtensions. The user who signs in is
// StandIns.Settings.UserId (an empty id cancels the sign-in); reported scores are kept per leaderboard (best
// per user, in memory) and printed by ShowLeaderboardUIWithID. Answers come on a later frame.
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// Fakes sign-in, score reporting and the leaderboard and achievement views in memory.
    /// Authenticate reads Settings.UserId when it is called, not when its answer runs on a later
    /// frame, so changing the id in between does not change that sign-in. ReportScoreWithID records
    /// a score at once, only for a signed-in user, and keeps the higher of the old and new score
    /// per user; its callback still comes later. Reset, reached through NPBinding.ResetStandIn,
    /// forgets the user and every board.
    /// </summary>
    public delegate void AuthenticationCompletion(bool _success, string _error);
    public delegate void SignOutCompletion(bool _success, string _error);
    public delegate void ReportScoreCompletion(bool _success, string _error);
    public delegate void GameServiceViewClosed(string _error);

    public enum eLeaderboardTimeScope { ALL_TIME }

    public abstract class User
    {
        public abstract string Identifier { get; }
    }

    public class LocalUser : User
    {
        string identifier;

        public bool IsAuthenticated => identifier != null;

        /// <summary>Empty while signed out.</summary>
        public override string Identifier => identifier ?? string.Empty;

        public void Authenticate(AuthenticationCompletion _onCompletion)
        {
            var id = Settings.UserId;
            Later.Run(() =>
            {
                bool ok = !string.IsNullOrEmpty(id);
                if (ok) identifier = id;
                Debug.Log(ok ? "[GameServices] signed in as " + id : "[GameServices] sign-in cancelled");
                _onCompletion?.Invoke(ok, ok ? null : "cancelled");
            });
        }

        public void SignOut(SignOutCompletion _onCompletion)
        {
            Later.Run(() =>
            {
                identifier = null;
                Debug.Log("[GameServices] signed out");
                _onCompletion?.Invoke(true, null);
            });
        }

        internal void Reset() => identifier = null;
    }

    public class GameServices
    {
        readonly LocalUser localUser = new LocalUser();
        // leaderboard id -> user id -> best score
        readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        public LocalUser LocalUser => localUser;

        public void ReportScoreWithID(string _leaderboardID, long _value, ReportScoreCompletion _onCompletion)
        {
            bool ok = localUser.IsAuthenticated;
            if (ok)
            {
                if (!boards.TryGetValue(_leaderboardID, out var board)) boards[_leaderboardID] = board = new Dictionary<string, long>();
                if (!board.TryGetValue(localUser.Identifier, out var best) || _value > best) board[localUser.Identifier] = _value;
                Debug.Log("[GameServices] score " + _value + " reported to " + _leaderboardID);
            }
            Later.Run(() => _onCompletion?.Invoke(ok, ok ? null : "not signed in"));
        }

        /// <summary>Prints the board, then reports the view closed.</summary>
        public void ShowLeaderboardUIWithID(string _leaderboardID, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion)
        {
            Debug.Log("[GameServices] leaderboards (" + _timeScope + ")");
            Debug.Log("[GameServices] leaderboard " + _leaderboardID + ":");
            if (!boards.TryGetValue(_leaderboardID, out var board) || board.Count == 0) Debug.Log("  no scores");
            else
            {
                int rank = 1;
                foreach (var entry in board.OrderByDescending(e => e.Value))
                    Debug.Log("  " + rank++ + ". " + entry.Key + " " + entry.Value);
            }
            Later.Run(() =>
            {
                Debug.Log("[GameServices] leaderboard closed");
                _onCompletion?.Invoke(null);
            });
        }

        /// <summary>Shows the achievements (the game reports none), then reports the view closed.</summary>
        public void ShowAchievementsUI(GameServiceViewClosed _onCompletion)
        {
            Debug.Log("[GameServices] achievements: none");
            Later.Run(() => _onCompletion?.Invoke(null));
        }

        internal void Reset()
        {
            localUser.Reset();
            boards.Clear();
        }
    }

    public class NetworkConnectivity
    {
        /// <summary>StandIns.Settings.NetworkOn, read live.</summary>
        public bool IsConnected => Settings.NetworkOn;

        public void Initialise() { }
    }

    public class Utility
    {
        readonly RateMyApp rateMyApp = new RateMyApp();
        public RateMyApp RateMyApp => rateMyApp;
    }

    public class RateMyApp
    {
        public void AskForReviewNow() => Debug.Log("[RateMyApp] review requested");
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string _string) => _string ?? "NULL";
    }
}
