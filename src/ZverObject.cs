/*
 * Clickable find object that, when used, idles at a random spawn point by hopping in place, and
 * when clicked stops hopping, pops and vanishes.
 */
using DG.Tweening;
using UnityEngine;

public class ZverObject : ObjectFindObject
{
	public ParticleSystem particle;
	bool _used;
	public Transform container;
	public Transform[] spawnPoints;
	Transform _transform;
	private void Awake()
	{
		_transform = gameObject.transform;
	}

	/// <summary>
	/// A used object takes a random spawn point as its container and starts hopping; an unused one
	/// hides its container.
	/// </summary>
	public override void Init(bool used)
	{
		_used = used;
		if (_used)
		{
			int k = UnityEngine.Random.Range(0, spawnPoints.Length);
			container = spawnPoints[k];
			SimulateLiving();
		}
		else
		{
			container.gameObject.SetActive(false);
		}
	}

	void SimulateLiving()
	{
		if (!_used)
		{
			return;
		}
		else
		{
			Sequence m_Sequence = DOTween.Sequence();
			// Waits 0.1 to 3 seconds, jumps the container in place 2 units high once over 1
			// second, waits again and then calls itself, so it loops until _used is false.
			m_Sequence.AppendInterval(Random.Range(0.1f, 3)).Append(container.DOJump(container.position, 2, 1, 1, false)).AppendInterval(Random.Range(0.1f, 3)).OnComplete(()=>SimulateLiving());
		}
	}



	public void OnClick()
	{

	}

	public override void SetClicked()
	{
		_used = false;
		// Killing the container's tweens stops the hop, and with _used false the loop ends. The
		// object then grows to 1.2 in 0.25 seconds, shrinks to 0 in 0.7 seconds and is
		// deactivated.
		DOTween.Kill(container);
		Sequence m_Sequence = DOTween.Sequence();
		m_Sequence.Append(transform.DOScale(1.2f, 0.25f)).Append(transform.DOScale(0, 0.7f)).OnComplete(() => { SetDead(); });
		particle.Play();
		button.enabled = false;
	}

	private void SetDead()
	{

		gameObject.SetActive(false);
	}

}
