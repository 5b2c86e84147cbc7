/*
 * Plays a boss death sequence once the linked enemy's health reaches zero, checked every 0.2 s. It
 * slows time to 0.4, blinks the death collider off and back on, then in turn makes each listed cog
 * physical and flings it upward with an explosion and a camera shake.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class bossPDeath : MonoBehaviour
{
  public Enemy ennScript;
  public bossPDeath.explodingCog[] cogToExplode;
  public InstantDeathCollision deathCollision;
  public ParticleSystem generalExplosions;
  public AudioClip explosionSound;

  private void Start()
  {
    this.StartCoroutine(this.waitForDeath());
  }

  private IEnumerator waitForDeath()
  {
    while (this.ennScript.health > 0)
      yield return new WaitForSeconds(0.2f);
    AudioManager.PlaySound(this.explosionSound, this.transform);
    this.generalExplosions.Play();
    // WaitForSeconds uses scaled time, so the waits below last longer in real time until timeScale
    // is reset to 1.
    Time.timeScale = 0.4f;
    this.deathCollision.gameObject.SetActive(true);
    yield return new WaitForSeconds(0.05f);
    this.deathCollision.gameObject.SetActive(false);
    yield return new WaitForSeconds(0.05f);
    this.deathCollision.gameObject.SetActive(true);
    foreach (bossPDeath.explodingCog explodingCog in this.cogToExplode)
    {
      AudioManager.PlaySound(this.explosionSound, this.transform);
      explodingCog.cog.GetComponent<Animation>().Stop();
      explodingCog.explosion.Play();
      Rigidbody cogRigidbody = explodingCog.cog.GetComponent<Rigidbody>();
      cogRigidbody.useGravity = true;
      // A non-kinematic body with gravity lets the force below throw the cog.
      cogRigidbody.isKinematic = false;
      cogRigidbody.AddForce(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(17f, 30f), 0.0f, ForceMode.VelocityChange);
      cogRigidbody.angularVelocity = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(5f, 25f));
      cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.1f), 0.1f, 0.5f);
      yield return new WaitForSeconds(0.12f);
      // Normal speed is restored after each cog unless the level is paused.
      if (!Level.instance.paused)
        Time.timeScale = 1f;
    }
  }

  [Serializable]
  public class explodingCog
  {
    public GameObject cog;
    public ParticleSystem explosion;
  }
}
