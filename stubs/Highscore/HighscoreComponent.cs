// Replacement for the outside HighscoreComponent (the shared high-score table). Not part of the game.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

public class Highscore
{
    public string Gamer;
    public int Score;
    public int Wins;
}

/// <summary>
/// The high-score table, kept in NAME.highscores.xml in the current folder: loaded when made,
/// saved after every new score. There is no other console to swap tables with, so the session
/// properties go unused.
/// </summary>
public class HighscoreComponent : GameComponent
{
    static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<Highscore>));

    readonly string m_FileName;
    readonly List<Highscore> m_Entries;

    public static HighscoreComponent Global;

    public HighscoreComponent(Game game, NetworkSessionProperties properties, string name)
        : base(game)
    {
        m_FileName = Path.Combine(Directory.GetCurrentDirectory(), name + ".highscores.xml");
        m_Entries = new List<Highscore>();
        if (File.Exists(m_FileName))
        {
            using (FileStream stream = File.OpenRead(m_FileName))
            {
                m_Entries = (List<Highscore>)Serializer.Deserialize(stream);
            }
        }
        Global = this;
    }

    public void SetNewScore(string gamertag, int points, bool won)
    {
        Highscore entry = m_Entries.Find(e => e.Gamer == gamertag);
        if (entry == null)
        {
            entry = new Highscore();
            entry.Gamer = gamertag;
            m_Entries.Add(entry);
        }
        entry.Score += points;
        if (won)
            entry.Wins++;

        using (FileStream stream = File.Create(m_FileName))
        {
            Serializer.Serialize(stream, m_Entries);
        }
    }

    /// <summary>
    /// Fills into with copies of the best entries (Score, then Wins, highest first) and returns
    /// how many it filled.
    /// </summary>
    public int GetHighscores(Highscore[] into)
    {
        List<Highscore> best = m_Entries.OrderByDescending(e => e.Score).ThenByDescending(e => e.Wins)
                                        .Take(into.Length).ToList();
        for (int i = 0; i < best.Count; i++)
        {
            Highscore copy = new Highscore();
            copy.Gamer = best[i].Gamer;
            copy.Score = best[i].Score;
            copy.Wins = best[i].Wins;
            into[i] = copy;
        }
        return best.Count;
    }
}
