/*
 * Hands out nicknames from a fixed list and records the indices already returned so that names do
 * not repeat within a round.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survival.Models {
  public class Nicknames {
    string[] _list = {
      "Robin Gibbons" , "Alan Wacaster" , "Donovan Durrell" , "Sonny Findley" , "Arnoldo Jarrells" ,
      "Percy Tidwell" , "Antonia Duhaime" , "Edgar Ewers" , "Huey Snelgrove" , "Hugo Suess" , "Buddy Stein" , "Kip Matamoros" , "Wm Rorie" ,
      "Lemuel Villalpando" , "Edmundo Stinchcomb" , "Dino Londono" , "Carter Proudfoot" ,
      "Felix Carnevale" , "Kirk Hellyer" , "Rocky Frison" , "Alfredo Utt" , "Jarred Britt" , "Troy Burchell" , "Theo Sorensen" ,
      "Shayne Mangrum" , "Rolland Wynkoop" , "Noel Agbayani" , "Dave Redwood" , "Louis Viernes" , "Santo Baskin" , "Xavier Marsee" ,
      "Hyman Ascher" , "Elisha Goodsell" , "Boyd Teske" , "Marcus Joslyn" , "Leopoldo Timpson" , "Hugh Krahn" , "Jed Banes" , "Felton Petrella" ,
      "Milo Fowler" , "Kennith Creek" , "Ross Briley" , "Kyle Shuford" , "Howard Steiner" , "Jeff Ferdinand" , "Korey Nair" , "Neil Nalls" ,
      "Ned Stockton" , "Cristopher Darcy" , "Pablo Tardy" , "Beau Surratt" , "Raymond Cummins" , "Ashley Mellen" , "Marcellus Gambrell" ,
      "Marlon Lundell" , "Haywood Michener" , "Quincy Molter" , "Dirk Tieu" , "Zane Kaminsky" , "Hunter Miser" , "Josue Acevedo" ,
      "Pasquale Bowes" , "Granville Krach" , "Chas Minjares" , "Rupert Hogsett" , "Miguel Cozad" , "Bob Coates" , "Dudley Vaz" , "Anton Gonce" ,
      "Virgilio Wong" , "Roger Danks" , "Lamar Lounsbury" , "Drew Pisano" , "Percy Koening" , "Jared Tasker" , "Conrad Stem" , "Jude Magby" ,
      "Joseph Faz" , "Austin Mcgray" , "Amos Brunton" , "Milan Gerardo" , "Homer Bessler" , "Donny Pilling" , "Terrell Ragsdale" , "Timmy Bratcher" ,
      "Jessie Shevlin" , "Wallace Imhoff" , "Kelly Walford" , "Sidney Brawley" , "Ty Wertz" , "Herman Landis" , "Mark Picha" , "Odell Schendel" ,
      "Rickie Yan" , "Chang Lisa" , "Edwardo Wommack" , "Rigoberto Jenner" , "Antonio Short" , "Armand Cicero" , "Jarvis Isaman" , "Davis Aguas" ,
      "Wilbert Chow" , "Caitlin Francia" , "Edelmira Dix" , "Louanne Franzone" , "Shellie Fessler" , "Lanette Smartt" , "Digna Normandeau" ,
      "Shira Corral" , "Lisha Arriaga" , "Stanton Collison" , "Valentine Whittenburg" , "Betsey Lehn" , "Letha Vega" , "Latrina Bross" , "Rose Onken" ,
      "Cortez Guerin" , "Angele Whitcher" , "Cleo Delp" , "Rosario Fairweather" , "Pearlie Christiansen" , "Emile Tubb" , "Michale Lefort" ,
      "Solomon Blanding" , "Zelma Grazier" , "Betty Ruf" , "Matt Raco" , "Lawerence Balderas" , "Carson Na" , "Elbert Norman" , "Meredith Kuester" ,
      "Janise Baltazar" , "Riva Sutter" , "Blossom Calvillo" , "Miss Mahn" , "Francene Rohrbach" , "Rusty Kluth" , "Hae Emerson" , "Chanell Krupp" ,
      "Viviana Lindholm" , "Nell Kosak" , "Colene Gajewski" , "Alisha Murr" , "Gemma Thakkar" , "Sylvie Heineman" , "Tilda Mcgeehan" ,
      "Pedro Minear" , "Ethan Montalvan" , "Rosanna Grizzard" , "Kymberly Vangundy"
    };

    /// <summary>
    /// Indices returned in the current round; it can briefly hold one more than the list length.
    /// </summary>
    List<int>	_returned = new List<int>();
    public string Get()
    {
      int idx;
      do
      {
        // Drawing from Length * 10 and taking the modulus gives an index from 0 to Length - 1. The
        // draw is repeated while that index was already returned, but only as long as some index
        // is still unused.
        idx = Random.Range(0, _list.Length * 10) % _list.Length;
      } while (_returned.Contains(idx) && _returned.Count < _list.Length);

      // Trace with N names: the first N calls return distinct names. Call N + 1 finds Count equal
      // to N, so it leaves the loop at once, skips the clear and adds a possibly repeated index,
      // which makes Count N + 1. Call N + 2 then clears the history before adding, and a new round
      // of distinct names begins.
      if(_returned.Count > _list.Length)
        _returned.Clear();

      _returned.Add( idx );
      return _list[idx];
    }

  }
}
