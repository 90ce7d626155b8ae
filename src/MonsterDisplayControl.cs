using UnityEngine;

/// <summary>
/// Display of a monster coin: adds the dust trail it leaves while sliding.
/// </summary>
public class MonsterDisplayControl : CoinsDisplayControl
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
