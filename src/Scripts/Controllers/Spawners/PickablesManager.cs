/*
 * Looks up a pickable by uid, preferring the Pickables collection and falling back to the item
 * generator when that returns null.
 */
using Survival.Models;

namespace Survival.Controllers
{
	public class PickablesManager
	{
		private readonly ItemGenerator _generators;
		private readonly Pickables _pickables;

		public PickablesManager(ItemGenerator generators, Pickables pickables)
		{
			_generators = generators;
			_pickables = pickables;
        }

		public IPickable Get(string uid)
		{
			return _pickables.Get(uid) ?? _generators.Get(uid);
        }
	}
}
