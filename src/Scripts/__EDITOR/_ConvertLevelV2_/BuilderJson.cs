/*
 * Serializable wrapper that holds a list of Section records as a single object.
 */
namespace Construct.Model
{
    using System.Collections.Generic;
    using UnityEngine;

    [System.Serializable]
    public class BuilderJson
    {
        public List<Section> Sections = new List<Section>();
    }
}
