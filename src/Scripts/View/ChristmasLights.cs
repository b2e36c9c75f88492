/*
 * Animates lights by stepping the main texture offset of the first child renderer's material by
 * _distance along V every _timePeriod seconds. Start creates the loop, OnEnable restarts it only
 * once Start has cached the material, and OnDisable stops it.
 */
using System.Collections;
using UnityEngine;

public class ChristmasLights : MonoBehaviour
{
    [SerializeField]
    private float _timePeriod;
    [SerializeField]
    private float _distance;
    
    private Material _material;
    private Vector2 _offset;
    private Coroutine _routine;
    // Start is called before the first frame update
    private void Start()
    {
        _material = GetComponentInChildren<Renderer>().material;
        _offset = Vector2.zero;
        
        _routine = StartCoroutine(Light());
    }

    private void OnEnable()
    {
        if (_material != null)
            _routine = StartCoroutine(Light());
    }

    private IEnumerator Switch()
    {
        yield return new WaitForSeconds(_timePeriod);
        _offset += Vector2.up * _distance;
        _material.SetTextureOffset ("_MainTex", _offset);
    }

    private IEnumerator Light()
    {
        while (gameObject.activeSelf)
        {
            yield return Switch();
        }
    }

    private void OnDisable()
    {
        StopCoroutine(_routine);
    }
}
