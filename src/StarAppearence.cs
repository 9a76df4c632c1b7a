using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;

/// <summary>
/// The win panel's stars and energy counter: Init hides the stars, Anim shows the level's stars
/// and counts the energy up from the value it had before the win.
/// </summary>
public class StarAppearence : View<TeldefenApp>
{
    public GameObject[] stars;
    public Text energyText;
    public float timeOfCounting = 1f;

    /// <summary>
    /// Set by UIController before a first win's energy is added. A replay adds none and leaves it
    /// unset (-1): the count then stands at the player's energy.
    /// </summary>
    [HideInInspector]
    public int startEnergyNumber = -1;

    int StartEnergy => startEnergyNumber < 0 ? Constants.Instance.energy : startEnergyNumber;

    private int _shownEnergy;

    public void Init()
    {
        foreach (var star in stars)
        {
            star.SetActive(false);
        }
        _shownEnergy = StartEnergy;
        energyText.text = _shownEnergy.ToString();
    }

    public void Anim()
    {
        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < stars.Length; i++)
        {
            bool won = i < app.model.StarsOnLevel;
            stars[i].SetActive(won);
            if (won)
            {
                stars[i].transform.localScale = Vector3.zero;
                seq.Append(stars[i].transform.DOScale(Vector3.one, 0.3f));
            }
        }

        _shownEnergy = StartEnergy;
        startEnergyNumber = -1;
        energyText.text = _shownEnergy.ToString();
        seq.Append(DOTween.To(() => _shownEnergy, x =>
        {
            _shownEnergy = x;
            energyText.text = x.ToString();
        }, Constants.Instance.energy, timeOfCounting));
    }
}
