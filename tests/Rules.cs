using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and error paths that the jobs rest on, in the start's scene.
public class Rules : IDisposable
{
    Server server = new Server();
    Model model;
    PHPWrapper php;
    LoginController login;

    public Rules()
    {
        // The scene is static, so it is cleared for each test; this depends on tests not running
        // in parallel.
        PlayerLoop.scene.Clear();
        Player.BuildScene(server.url);
        PlayerLoop.Run(2);
        model = MonoBehaviour.FindObjectOfType<Model>();
        php = MonoBehaviour.FindObjectOfType<PHPWrapper>();
        login = MonoBehaviour.FindObjectOfType<LoginController>();
    }

    static PHPWrapper.LoginDesc Login(string user, string password)
    {
        return new PHPWrapper.LoginDesc(user, Hash.getHashSha256(password));
    }

    [Fact]
    public void A_wrong_password_or_no_server_logs_no_one_in()
    {
        login.Login("ann", Hash.getHashSha256("pw2"));
        PlayerLoop.Run(2);
        Assert.StartsWith("error", php.answer);
        Assert.Equal(Model.State.login, model.CurState);

        // Nothing is taken to listen on loopback port 1, so the login ends as done but not
        // successful.
        php.serverUrl = "http://127.0.0.1:1";
        var offline = Login("ann", "pw1");
        // Coroutines run to their end at once, so the result can be checked straight away.
        php.AsyncLogin(offline);
        Assert.True(offline.done);
        Assert.False(offline.success);
    }

    [Fact]
    public void Nothing_is_sent_outside_the_login_state_or_before_a_window_shows()
    {
        MonoBehaviour.FindObjectOfType<SetRatingView>().Submit();
        MonoBehaviour.FindObjectOfType<SetImdbView>().Submit();
        model.CurState = Model.State.GetFilmsByName;
        login.Login("ann", Hash.getHashSha256("pw1"));
        PlayerLoop.Run(2);
        Assert.Equal(string.Empty, php.answer);
        Assert.Equal(Model.State.GetFilmsByName, model.CurState);
    }

    [Fact]
    public void Film_lists_gather_a_films_ratings_and_skip_the_empty_ones()
    {
        // Each login switches the session for the requests after it: ann adds, bob rates, and cyd,
        // who has rated nothing, asks for recommendations.
        php.AsyncLogin(Login("ann", "pw1"));
        var add = new PHPWrapper.AddFilmDesc("Alien", "1979", "5", true, 8);
        php.AsyncAddFilm(add);
        php.AsyncAddFilm(new PHPWrapper.AddFilmDesc("Brazil", "1979", "5", false, 0));
        php.AsyncLogin(Login("bob", "pw2"));
        php.AsyncRateFilm(new PHPWrapper.RateFilmDesc(1, 6));
        var byDate = new PHPWrapper.GetFilmByDateDesc("1979", "5");
        php.AsyncGetFilmByDate(byDate);
        var byName = new PHPWrapper.GetFilmByNameDesc(string.Empty, "all");
        php.AsyncGetFilmByName(byName);
        php.AsyncLogin(Login("cyd", "pw3"));
        var byRating = new PHPWrapper.GetFilmByRatingDesc();
        php.AsyncGetFilmByRating(byRating);

        Assert.True(add.success);
        foreach (var films in new[] { byDate.films, byName.films, byRating.films })
        {
            Assert.Equal(new[] { "Alien", "Brazil" }, films.Select(f => f.name));
            // Several reply lines for one film become one film with its ratings; a line with empty
            // value and username gives none.
            Assert.Equal(new[] { "ann", "bob" }, films[0].filmRatings.Select(r => r.username));
            Assert.Empty(films[1].filmRatings);
        }
    }

    [Fact]
    public void The_rating_windows_slider_and_text_follow_each_other()
    {
        var view = MonoBehaviour.FindObjectOfType<SetRatingView>();
        view.Show(1, null);
        // The slider holds ten times the rating: no rating shows 70 and "7.0", and 85 moved by -5
        // gives 80, which is "8.0".
        Assert.Equal(70f, view.SliderRating.value);
        Assert.Equal("7.0", view.TxtRating.text);
        view.Show(1, 8.5f);
        view.SliderValueDelta(-5f);
        Assert.Equal("8.0", view.TxtRating.text);
        view.TxtRating.text = "6.5";
        view.TextChanged();
        Assert.Equal(65f, view.SliderRating.value);
    }

    public void Dispose()
    {
        server.Dispose();
    }
}
