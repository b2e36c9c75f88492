/*
 * Builds a generated leaderboard around a player's score. Load creates count entries with random
 * nicknames and scores scaled around that score, sorts them highest first, numbers positions from
 * a start derived from the top score, and saves them. The count is stored under "Entries" and each
 * entry under its index as the key.
 */
using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;

namespace Survival.Models {
  
  [Serializable]
  public class LeaderboardEntry {
    public bool		User;
    public int		Position;
    public string	Nickname;
    public int		Score;
  }
  
  public class Leaderboard {
    readonly Nicknames _nicknames;

    public LeaderboardEntry[] Entries { get; private set; }

    public Leaderboard(Nicknames nicknames, IDataService db) {
        _nicknames = nicknames;
        _db = db;
    }

    void Save() {
      _db.SetInt("Entries", Entries.Length);
      var idx = 0;
      foreach (var leaderboardEntry in Entries) {
        _db.SetObject($"{idx}", leaderboardEntry);
        idx++;
      }
      _db.Save();
    }

    public void Load(int count, long score) {
      Generate(count, score);
    }

    readonly IDataService _db;

    void Generate(int count, long score) {
      // Example: score 1000 gives scores from 714 up to 1399; a score under 2 gives 0 to 99.
      var lMin = (int) (score / 1.4f);
      var lMax = lMin == 0 ? 100 : (int) (score * 1.4f);

      var entries = new List<LeaderboardEntry>();
      for(var i = 0; i < count; i++){
        var entry = new LeaderboardEntry{
          Nickname = _nicknames.Get(),
          Score = UnityEngine.Random.Range(lMin, lMax)
        };

        entries.Add(entry);
      }

      entries.Sort(( x , y ) => -x.Score.CompareTo( y.Score ));
      // Integer math: a top score of 15000 starts positions at 846 - 423 = 423, and 30000 starts
      // them at 0. A count of zero throws here, because entries[0] does not exist.
      var startPoint = 846 - 846 * entries[0].Score / 30000;
      
      for (int i = 0; i < entries.Count; i++) {
        entries[i].Position = startPoint++;
      }

      Entries = entries.ToArray();
      Save();
    }

  }
}
