/*
 * Holds on-screen texts for the menus, message boxes and error screens as compile-time constants,
 * so each value is built into the code that reads it.
 */
namespace TalbeNor
{
    /// <summary>
    /// The strings that the screens show.
    /// </summary>
    static class Resources
    {
        public const string MainMenu = "Capture the Spice";
        public const string Back = "Back";
        public const string Local = "Local";
        public const string SystemLink = "System Link";
        public const string PlayerMatch = "LIVE";
        public const string HighScores = "High Scores";
        public const string Exit = "Exit";
        public const string ConfirmExitGame = "Are you sure you want to exit?";
        public const string AskNewPlayer = "Second player, press";
        /// <summary>
        /// Starts with a line break, so it begins on a new line when placed after a message's text.
        /// </summary>
        public const string MessageBoxUsage = "\nA button = ok\nB button = cancel";
        public const string Loading = "Loading...";
        public const string Lobby = "Lobby";
        /// <summary>
        /// Starts with a space so it can follow a name directly.
        /// </summary>
        public const string HostSuffix = " (host)";
        public const string ConfirmForceStartGame = "Not all players are ready.\nStart the game anyway?";
        public const string NotEnoughPlayersOnline = "A LIVE match needs at least two players.";
        public const string NotEnoughPlayersOffline = "A match needs at least two players.";
        public const string ConfirmLeaveSession = "Are you sure you want to leave this session?";
        public const string NetworkBusy = "Networking...";
        /// <summary>
        /// NetworkErrorScreen puts a line break and the exception's message after this text.
        /// </summary>
        public const string ErrorNetwork = "Networking error:";
        public const string Paused = "Paused";
        public const string Continue = "Continue";
    }
}
