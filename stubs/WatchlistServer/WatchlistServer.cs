// Stand-in for the watch-list web service's PHP queries (/watchlist/queries/*.php), which can't be had here.
// Usage: WatchlistServer PORT NAME:PASSWORD... ; it listens on 127.0.0.1 and keeps its users, sessions and films in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

public class WatchlistServer
{
    class User
    {
        public int id;
        public string name;
        public string pwHash;
    }

    class Film
    {
        public int id;
        public string name;
        public int year;
        public int month;
        public string link = string.Empty;
        public Dictionary<User, float> ratings = new Dictionary<User, float>();
    }

    static List<User> users = new List<User>();
    static List<Film> films = new List<Film>();
    static Dictionary<string, User> sessions = new Dictionary<string, User>();

    public static void Main(string[] args)
    {
        for (int i = 1; i < args.Length; i++)
        {
            string[] pair = args[i].Split(':', 2);
            string pwHash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(pair[1])));
            users.Add(new User { id = i, name = pair[0], pwHash = pwHash });
        }

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + args[0]);
        while (true)
        {
            var context = listener.GetContext();
            string reply;
            try
            {
                reply = Answer(context, HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd()));
            }
            catch (Exception e)
            {
                reply = "error;" + e.Message;
            }
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
            context.Response.Close();
        }
    }

    static string Answer(HttpListenerContext context, NameValueCollection form)
    {
        string query = context.Request.Url.AbsolutePath.Replace("/watchlist/queries/", string.Empty);
        if (query == "login.php")
            return Login(context, form);

        var cookie = context.Request.Cookies["LCWSID"];
        User user;
        if (cookie == null || !sessions.TryGetValue(cookie.Value, out user))
            return "error;not logged in";

        switch (query)
        {
            case "getFilmByDate.php":
                return Lines(films.Where(f => f.year == int.Parse(form["year"]) && f.month == int.Parse(form["month"])));
            case "getFilmsByName.php":
                var named = films.Where(f => f.name.Contains(form["name"], StringComparison.OrdinalIgnoreCase));
                if (form["watchmode"] == "watched")
                    named = named.Where(f => f.ratings.ContainsKey(user));
                if (form["watchmode"] == "unwatched")
                    named = named.Where(f => !f.ratings.ContainsKey(user));
                return Lines(named);
            case "getFilmRecommendation.php":
                var unrated = films.Where(f => !f.ratings.ContainsKey(user));
                return Lines(unrated.OrderByDescending(f => f.ratings.Count == 0 ? -1 : f.ratings.Values.Average()));
            case "addFilm.php":
                var film = new Film { id = films.Count + 1, name = form["name"], year = int.Parse(form["year"]), month = int.Parse(form["month"]) };
                films.Add(film);
                return "ok;added;" + film.id;
            case "rateFilm.php":
                Find(form["id"]).ratings[user] = float.Parse(form["value"], CultureInfo.InvariantCulture);
                return "ok";
            case "setImdbLink.php":
                Find(form["id"]).link = form["imdb_url"];
                return "ok";
            case "updateIMDbRating.php":
                // IMDb can't be reached from here: nothing is fetched, the answer only says whether the film has a link.
                return Find(form["filmId"]).link != string.Empty ? "ok" : "error;no imdb link";
        }
        return "error;no such query";
    }

    static string Login(HttpListenerContext context, NameValueCollection form)
    {
        string session = Guid.NewGuid().ToString("N");
        context.Response.AddHeader("Set-Cookie", "LCWSID=" + session + "; path=/watchlist; session=LCWSID=" + session);

        var user = users.Find(u => u.name == form["user"] && u.pwHash == form["pw"]);
        if (user == null)
            return "error;wrong user or password";

        sessions[session] = user;
        return "ok;" + user.id + ";" + user.name + ";\n" + string.Join("\n", users.Select(u => u.id + ";" + u.name + ";"));
    }

    static Film Find(string id)
    {
        var film = films.Find(f => f.id == int.Parse(id));
        if (film == null)
            throw new Exception("no film " + id);
        return film;
    }

    // A line for each film and rating: id;name;year;value;username;imdb_link;month (value and username empty without a rating).
    static string Lines(IEnumerable<Film> list)
    {
        var lines = new List<string>();
        foreach (var film in list)
        {
            string head = film.id + ";" + film.name + ";" + film.year + ";";
            string tail = ";" + film.link + ";" + film.month;
            if (film.ratings.Count == 0)
                lines.Add(head + ";" + tail);
            foreach (var rating in film.ratings)
                lines.Add(head + rating.Value.ToString(CultureInfo.InvariantCulture) + ";" + rating.Key.name + tail);
        }
        return string.Join("\n", lines);
    }
}
