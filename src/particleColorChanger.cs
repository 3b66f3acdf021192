/*
 * Each frame, in edit mode too because of ExecuteInEditMode, writes each entry's gradient into the
 * color over lifetime module of every particle system listed with it, so gradient edits show at
 * once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class particleColorChanger : MonoBehaviour {
    public colorChange[] colorChangeList;

    void Update() {
        for (int i = 0; i < colorChangeList.Length; i++) {
            for (int j = 0; j < colorChangeList[i].colored_ParticleSystem.Length; j++) {
                var colorOverLifetimeModule = colorChangeList[i].colored_ParticleSystem[j].colorOverLifetime;
                colorOverLifetimeModule.color = colorChangeList[i].customer_Gradient;
            }
        }
    }


    [System.Serializable]
    public class colorChange {
        public string Name;
        public ParticleSystem[] colored_ParticleSystem;
        public Gradient customer_Gradient;
    }
}
