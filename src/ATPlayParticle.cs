/*
 * Plays the listed particle system whose GameObject name matches the given name. If several match,
 * the last one in the array wins. If none match, nothing plays.
 */
using UnityEngine;

public class ATPlayParticle : MonoBehaviour {

    public ParticleSystem[] particles;
	
	public void PlayParticles (string _name) {
        ParticleSystem _selectedParticle = null;
        
        foreach(ParticleSystem _particle in particles)
        {            
            if (_particle.gameObject.name == _name)
            {
                 _selectedParticle = _particle;
            }
                           
        }
        
        if (_selectedParticle != null)
        _selectedParticle.Play ();
	}
}
