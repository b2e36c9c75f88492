/*
 * Station is the serialized definition, and StationInstance binds it to storages and a manufacture
 * chosen by Kind. Manufacture and Christmas take an input and an output storage, Fabric and
 * Collector take only an output, and Chest takes only an input. Storage listeners keep
 * StoragesState current and raise OnStoregesState when it changes. Refresh turns the time elapsed
 * since the stored timestamp into work for the manufacture. StationRecipe lists consumed and
 * produced ingredients and checks cells against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Containers;
using Containers.Models;
using static Containers.Models.Storage;
using Manufactures;
using Survival.Signals;
using Statistics.Signals;
using Things.Models;
using UnityEngine;

namespace Survival.Models {
  
  [Serializable]
  public class Station {
    public string Uid;
    public string Kind;

    public ConstructionUid Construction;

    /// <summary>
    /// Recipes starts with two slots.
    /// </summary>
    private const int _size = 2;
    public StationRecipe[] Recipes = new StationRecipe[_size];
    public LongEntry[] Entries;
    public Settings[] Containers;
  }

  public class StationInstance {
    public event Action<StoragesStateEnum> OnStoregesState = _ => { };
    public bool Destroyed;
    public readonly string Uid;

    readonly Station _station;

    public readonly IStorage StorageInput;
    public readonly IStorage StorageOutput;

    public readonly LongEntry[] Data;

    readonly AnalyticsManager _analitics;
    readonly StatisticsAdd _statisticsAdd;

    /// <summary>
    /// These point at entries inside Data, which are shared objects, so writing their Value also
    /// changes the caller's data. Either one is null when Data lacks its key.
    /// </summary>
    readonly LongEntry _timestamp;
    readonly LongEntry _currentReciept;
    
    public readonly IManufacture Manufacture;
    public readonly Heat Heat;

    /// <summary>
    /// Starts as None until the first CheckStorages call.
    /// </summary>
    StoragesStateEnum _storageState;

    public StationInstance(
            string uid,
            Station station,
            IStorage[] storage,
            LongEntry[] data,
            AnalyticsManager analitics,
            CollectItems collectItems,
            StatisticsAdd statisticsAdd
    ) {
      Uid = uid;
      Data = data;
      _analitics = analitics;
      _statisticsAdd = statisticsAdd;

      _station = station;
      _timestamp = Data.SingleOrDefault(x => x.Key == "Timestamp");
      _currentReciept = Data.SingleOrDefault(f => f.Key == "Recipie");
      switch(station.Kind) {
        case "Manufacture":
          StorageInput = storage[0];
          StorageOutput = storage[1];

          // After any change in either storage, both are checked again.
          Action changed = () => CheckStorages( StorageInput ,StorageOutput);
          StorageInput.Listen(changed);
          StorageOutput.Listen(changed);

          // Runs before SetReciept so that the restore below sees the current fill state.
          CheckStorages(StorageOutput, StorageInput);

          // Progress is the "Progress" data entry, so crafting progress is kept in Data.
          Manufacture = new Manufacture( Name, analitics, OnCraft) {
            Input    = StorageInput.Cells,
            Output   = StorageOutput.Cells,
            Progress = Data.SingleOrDefault( x => x.Key == "Progress" )
          };
          SetReciept();
          break;
        case "Christmas":
          StorageInput = storage[0];
          StorageOutput = storage[1];

          Action changed2 = () => CheckStorages( StorageInput ,StorageOutput);
          StorageInput.Listen(changed2);
          StorageOutput.Listen(changed2);

          CheckStorages(StorageOutput, StorageInput);

          // Unlike the Manufacture kind, no Progress entry is passed here.
          Manufacture = new Manufacture( Name, analitics, OnCraft) {
            Input    = StorageInput.Cells,
            Output   = StorageOutput.Cells
          };
          SetReciept();
          break;
        case "Fabric":
          StorageOutput = storage[0];

          StorageOutput.Listen(() => CheckStorages(StorageOutput));

          CheckStorages(StorageOutput);
          
          Manufacture = new Fabric( Name, analitics ) {
              Output   = StorageOutput.Cells,
              Progress = Data.SingleOrDefault( x => x.Key == "Progress" )
          };
          SetReciept();
          break;
        case "Collector":
          StorageOutput = storage[0];

          StorageOutput.Listen(() => CheckStorages(StorageOutput));

          CheckStorages(StorageOutput);
          var collector = new Collector( Name, analitics ) {
            Output   = StorageOutput.Cells,
            Progress = Data.SingleOrDefault( x => x.Key == "Progress" )
          };
          // Only collect events carrying this instance's uid reach the collector.
          collectItems.Listen((u , item, count) => {
              if(u == Uid)
                  collector.OnCollect(item, count);
          });
          Manufacture = collector;
          SetReciept();
          break;
        // A chest gets an input storage only, with no manufacture, listener or recipe.
        case "Chest":
          StorageInput = storage[0];
          break;
        // Other kinds leave both storages and Manufacture null.
        default:

          break;
      }

    }

    public string Name {
      get {
        return _station.Uid;
      }
    }

    public string Kind {
      get {
        return _station.Kind;
      }
    }

    public StationRecipe[] Recipes {
      get {
        return _station.Recipes;
      }
    }

    public StoragesStateEnum StoragesState {
      get => _storageState;
      // OnStoregesState is raised only when the value actually changes.
      private set
      {
        if (_storageState != value) {
          _storageState = value;
          OnStoregesState(value);
        }
      }
    }

    void OnCraft(string uid, int amount) {
      _statisticsAdd.Fire( $"craft.item.{uid}" , amount );
    }

    /// <summary>
    /// A saved recipe index is reapplied only while the storages hold items; with empty storages
    /// the manufacture's recipe is left as it is. Without a saved entry, recipe 0 is used.
    /// </summary>
    public void SetReciept() {
      if (_currentReciept != null) {
        if(StoragesState == StoragesStateEnum.FilledOut)
          SetRecipe((int) _currentReciept.Value);
      } else {
        SetRecipe(0);
      }
    }

    /// <summary>
    /// The first non-empty cell across the storages sets FilledOut and stops the scan; otherwise
    /// the state becomes Empty. Both go through the setter, so listeners are notified.
    /// </summary>
    void  CheckStorages(params IStorage[] storages) {
      foreach( var storage in storages ){
        foreach (var cell in storage.Cells) {
          if( !cell.IsEmpty() ){
            StoragesState = StoragesStateEnum.FilledOut;
            return;
          }
        }
      }

      StoragesState = StoragesStateEnum.Empty;
    }

    /// <summary>
    /// Does the same scan but writes the field directly, so OnStoregesState is not raised, and
    /// returns the result.
    /// </summary>
    public StoragesStateEnum IsEmptyStorages(params IStorage[] storages) {
      foreach (var storage in storages) {
        foreach (var cell in storage.Cells) {
          if (!cell.IsEmpty()) {
            _storageState = StoragesStateEnum.FilledOut;
            return StoragesStateEnum.FilledOut;
          }
        }
      }

      _storageState = StoragesStateEnum.Empty;
      return StoragesStateEnum.Empty;
    }

    /// <summary>
    /// On the first call with a zero stored timestamp, the timestamp is set to the current value,
    /// so delta is 0. Example: stored 1000 and timestamp 1090 run 90 units. If the time moves
    /// backwards, delta is clamped to 0.
    /// </summary>
    public void Refresh(long timestamp){
      if( _timestamp.Value == 0 ){
        _timestamp.Value = timestamp;
      }

      var delta = (int)(timestamp - _timestamp.Value);
      delta = delta < 0 ? 0 : delta;

      // A recipe that is set but no longer reported as actual is reset before anything runs.
      if (!Manufacture.RecipeIsActual() && Manufacture.Recipe != null) {
        Manufacture.Reset();
      }
      
      Execute(delta);

      // Updated after executing, so the next call counts only the time since this one.
      _timestamp.Value = timestamp;
    }

    /// <summary>
    /// The index must fall within Recipes; it is saved in the "Recipie" entry when that entry
    /// exists.
    /// </summary>
    public void SetRecipe(int index) {
      if(_currentReciept != null)
        _currentReciept.Value = index;
      Manufacture.Recipe = Recipes[index];
    }

    void Execute(int delta) {
      // Nothing runs while the recipe is not reported as actual.
      if( !Manufacture.RecipeIsActual() || Manufacture == null )
        return;

      if( Heat != null ){
        // With heat, the work is capped by the heat available, and the amount Execute returns is
        // consumed from the heat. Example: heat 30 and delta 90 run Execute(30).
        var shifted = Manufacture.Execute( Mathf.Min( Heat.Amount, delta ) );
        Heat.Consume( shifted );
      } else {
        Manufacture.Execute( delta );
      }
    }
    
    public enum StoragesStateEnum {
        None,
        Empty,
        FilledOut
    }
  }

  [Serializable]
  public class StationRecipe {
    public Ingredient[]	Consume;
    public Ingredient[]	Result;
    /// <summary>
    /// Defaults to 120.
    /// </summary>
    public int Duration = 120;

    /// <summary>
    /// Fills each consumed and produced ingredient's Item by looking up its Thing in the database.
    /// </summary>
    public void Inject(Items db) {
      foreach (var ingredient in Consume)
      {
        ingredient.Item = db.Get(ingredient.Thing);
      }

      foreach (var ingredient in Result)
      {
        ingredient.Item = db.Get(ingredient.Thing);
      }
    }

    /// <summary>
    /// Checks only that each consumed thing appears in some cell, ignoring quantities; null cells
    /// and cells without a thing are skipped.
    /// </summary>
    public bool SimpleCanCreate(Cell[] cells) {
      foreach (var ingredient in Consume) {
        var ret = cells.Any( f =>{
                   if (f == null || f.Thing == null)
                     return false;
                   return f.Thing.Uid.Uid == ingredient.Thing.Uid;
                 }
        );

        if (!ret)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Adds up quantities per thing uid across all cells, then requires each consumed amount.
    /// Example: cells holding 2 and 3 of a thing total 5, which satisfies a consume of 4 but not 6.
    /// An empty Consume returns true.
    /// </summary>
    public bool CanCreate(Cell[] cells)
    {
      var sum = new Dictionary<string , int>();
      foreach( var c in cells ){
        if(c.Thing == null)
          continue;
        var item = c.Thing.Uid.Uid;
        if( sum.ContainsKey( item ) )
          sum[item] += c.Quantity;
        else
          sum.Add( item , c.Quantity );
      }

      foreach( var consume in Consume ){
        var item = consume.Thing.Uid;

        if( sum.ContainsKey( item ) ){
          if( sum[item] < consume.Amount )
            return false;
        }
        else{
          return false;
        }
      }

      return true;
    }
  }
}
