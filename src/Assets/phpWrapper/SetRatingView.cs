/*
 * Edits a rating for one film with a slider and a text box kept in sync, the slider holding the
 * rating times ten, then posts it through PHPWrapper and reloads the Model's films once the
 * request is done. Show must set filmId first; Submit is ignored while it is -1.
 */
using UnityEngine;
using SA;
using UnityEngine.UI;

public class SetRatingView : MonoBehaviour {
    public InputField TxtRating;
    public Slider SliderRating;

    private PHPWrapper php;
    PHPWrapper.RateFilmDesc desc;
    int filmId = -1;
	// Use this for initialization
	void Start () {
        php = FindObjectOfType<PHPWrapper>();
	}

    public void Show(int filmId, float? currentRating)
    {
        this.filmId = filmId;
        // With no existing rating the slider starts at 70, shown as "7.0"; a rating of 7.5 becomes
        // 75.
        if (currentRating != null)
            SliderRating.value = ((float)currentRating) * 10;
        else
            SliderRating.value = 7 * 10;
        GetComponent<SlidingWindow>().Show();
    }

    public void SliderChanged(float value)
    {
        TxtRating.text = (value / 10).ToString("0.0");
    }
    public void SliderValueDelta(float delta)
    {
        SliderRating.value = SliderRating.value + delta;
    }
    public void TextChanged()
    {
        // Writing back only when the text differs from the slider's own formatting stops a
        // slider-to-text-to-slider echo; unparsable text becomes 0 through Helper.ToFloat.
        if((SliderRating.value / 10).ToString("0.0") != TxtRating.text)
        {
            SliderRating.value = Helper.ToFloat(TxtRating.text) * 10;
        }
    }

    public void Submit()
    {
        if(filmId != -1)
        {
            desc = new PHPWrapper.RateFilmDesc(filmId, Helper.ToFloat(TxtRating.text));
            php.AsyncRateFilm(desc);
            GetComponent<SlidingWindow>().Hide();
        }
    }

	// Update is called once per frame
	void Update () {
        if(desc != null && desc.done)
        {
            desc = null;
            FindObjectOfType<Model>().ReloadFilms();
        }
    }
}
