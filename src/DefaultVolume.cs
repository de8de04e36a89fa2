/*
 * Component that only stores a public integer volume, defaulting to one.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class DefaultVolume : MonoBehaviour
{
    public int Volume = 1;
}
