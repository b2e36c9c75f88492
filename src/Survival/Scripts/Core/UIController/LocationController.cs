/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine;

namespace Survival.UIController {
    public class LocationController
    {
    }
}
