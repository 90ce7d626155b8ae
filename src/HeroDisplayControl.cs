using UnityEngine;

/// <summary>
/// Display of a hero coin: adds the dust trail it leaves while sliding.
/// </summary>
public class HeroDisplayControl : CoinsDisplayControl
{
	public ParticleSystem dust;

	public void StartDust()
	{
		if (dust != null)
		{
			dust.gameObject.SetActive(true);
			dust.Play();
		}
	}

	public void StopDust()
	{
		if (dust != null)
		{
			dust.Stop();
			dust.gameObject.SetActive(false);
		}
	}
}
