using System;
using System.IO;
using Xunit;

// Each job as a user runs it: the start, fed commands, against the stand-in server.
public class Jobs : IDisposable
{
    Server server = new Server();
    /// <summary>
    /// .NET takes ApplicationData from XDG_CONFIG_HOME, so each test keeps its stored login in its
    /// own folder.
    /// </summary>
    string configHome = Directory.CreateTempSubdirectory().FullName;

    // Runs the start on the commands and gives back what it printed.
    string Run(string commands, string locale = null)
    {
        var start = Server.Launch("Player.dll", server.url, configHome, locale);
        // Standard error is drained alongside, so the child cannot stall on a full pipe while
        // standard output is read to its end.
        start.StandardError.ReadToEndAsync();
        start.StandardInput.Write(commands);
        // Closing input makes ReadLine give null, which ends the player's loop.
        start.StandardInput.Close();
        string output = start.StandardOutput.ReadToEnd();
        start.WaitForExit();
        return output;
    }

    [Fact]
    public void Login_loads_the_months_films_and_remember_logs_in_at_the_next_start()
    {
        string month = DateTime.Now.Year + " " + DateTime.Now.Month;
        // Canvas calls go to the server directly, so they change no state.
        Assert.DoesNotContain("state:", Run("canvas login ann pw1\ncanvas add " + month + " - Alien\n"));
        Assert.EndsWith("state: GetFilmsByDate\nfilms:\n1 Alien \n", Run("login ann pw1 remember\n"));
        // With no commands, only the login stored by "remember" in the same config folder loads
        // the list.
        Assert.Equal("state: GetFilmsByDate\nfilms:\n1 Alien \n", Run(""));
    }

    [Fact]
    public void Films_by_date_are_those_of_that_month()
    {
        string output = Run("login ann pw1\ncanvas add 1979 5 - Alien\ncanvas add 1980 5 - Brazil\nbydate 1979 5\n");
        // "ok;added;2" is the second canvas add's reply, printed before the list.
        Assert.EndsWith("ok;added;2\nstate: GetFilmsByDate\nfilms:\n1 Alien \n", output);
    }

    [Fact]
    public void Films_by_name_hold_the_name_in_the_watch_mode()
    {
        // Ann's rating of 8 on Alien counts as watched, and the name is matched regardless of
        // case.
        string output = Run("login ann pw1\ncanvas add 1979 5 8 Alien\ncanvas add 1986 7 - Aliens\ncanvas add 1985 2 - Brazil\nbyname unwatched ALIEN\n");
        Assert.EndsWith("state: GetFilmsByName\nfilms:\n2 Aliens \n", output);
    }

    [Fact]
    public void Recommendations_are_the_films_not_rated_yet_best_first()
    {
        // Ann rates film 3, leaving Brazil (average 9) ahead of Alien (average 3).
        string output = Run("canvas login bob pw2\ncanvas add 1979 5 3 Alien\ncanvas add 1985 2 9 Brazil\ncanvas add 1982 6 - Blade Runner\nlogin ann pw1\ncanvas rate 3 5\nbyrating\n");
        Assert.EndsWith("state: GetFilmsByRating\nfilms:\n2 Brazil \n    bob 9\n1 Alien \n    bob 3\n", output);
    }

    [Fact]
    public void Rating_a_film_reloads_the_list_with_the_rating()
    {
        string output = Run("login ann pw1\ncanvas add 1979 5 - Alien\nbydate 1979 5\nrate 1 8.5\n");
        Assert.EndsWith("films:\n1 Alien \nstate: GetFilmsByDate\nfilms:\n1 Alien \n    ann 8.5\n", output);

        // Under a German locale a comma is typed and printed, while the raw replies keep dots.
        output = Run("login bob pw2\nbydate 1979 5\nrate 1 6,5\ncanvas bydate 1979 5\n", "de_DE.UTF-8");
        Assert.EndsWith("films:\n1 Alien \n    ann 8,5\n    bob 6,5\n1;Alien;1979;8.5;ann;;5\n1;Alien;1979;6.5;bob;;5\n", output);
    }

    [Fact]
    public void Setting_an_imdb_link_reloads_the_list_with_the_link()
    {
        string output = Run("login ann pw1\ncanvas add 1979 5 - Alien\nbydate 1979 5\nimdb 1 https://www.imdb.com/title/tt0078748/\n");
        Assert.EndsWith("films:\n1 Alien https://www.imdb.com/title/tt0078748/\n", output);
    }

    [Fact]
    public void A_film_is_added_with_or_without_a_rating()
    {
        string output = Run("login ann pw1\ncanvas add 1979 5 7 Alien\ncanvas add 1979 5 - Brazil\nbydate 1979 5\n");
        Assert.EndsWith("ok\nok;added;2\nstate: GetFilmsByDate\nfilms:\n1 Alien \n    ann 7\n2 Brazil \n", output);
    }

    [Fact]
    public void The_test_canvas_shows_the_raw_replies_and_the_sha256()
    {
        string output = Run("canvas login ann pw1\ncanvas add 1979 5 - Alien\ncanvas rate 1 6\ncanvas bydate 1979 5\ncanvas sha abc\n");
        string sha = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
        Assert.Equal("ok;1;ann;\n1;ann;\n2;bob;\n3;cyd;\nok;added;1\nok\n1;Alien;1979;6;ann;;5\n" + sha + "\n", output);
    }

    [Fact]
    public void Escape_quits()
    {
        // Escape in the first command quits before login, and nothing is printed, since no login
        // is stored.
        Assert.Equal(string.Empty, Run("escape\nlogin ann pw1\n"));
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(configHome, true);
    }
}
