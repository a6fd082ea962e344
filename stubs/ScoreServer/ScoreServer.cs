// Stand-in for the game's highscore web server (not part of this project): a small program of its
// own that keeps the scores in memory and answers the two calls that ScoreManager makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class ScoreServer
{
    private record Entry(string Password, int Score, long Stamp);

    public static void Main(string[] args) => Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").WaitForShutdown();

    /// <summary>
    /// Serves /index.php/highscore/ on the given address; port 0 takes a free one (see Urls).
    /// </summary>
    public static WebApplication Start(string url)
    {
        var scores = new Dictionary<string, Entry>();
        var app = WebApplication.Create();
        app.Urls.Add(url);
        var api = app.MapGroup("/index.php/highscore");
        api.MapGet("/getScores/all/{count:long}", (long count) =>
        {
            lock (scores)
            {
                return scores.OrderByDescending(s => s.Value.Score).Take((int)Math.Min(count, int.MaxValue))
                    .Select(s => new { user_name = s.Key, user_score = s.Value.Score, user_scorestamp = s.Value.Stamp }).ToList();
            }
        });
        api.MapPost("/setScore/{name?}", (string name, HttpRequest request) =>
        {
            var form = request.ReadFormAsync().Result;
            if (string.IsNullOrEmpty(name))
            {
                return Results.BadRequest("no name");
            }
            int.TryParse(form["score"], out int score);
            lock (scores)
            {
                if (scores.TryGetValue(name, out var known) && known.Password != form["password"])
                {
                    return Results.StatusCode(403);
                }
                if (known == null || score > known.Score)
                {
                    scores[name] = new Entry(form["password"], score, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                }
                return Results.Ok(new { user_name = name, user_score = scores[name].Score });
            }
        });
        app.Start();
        return app;
    }
}
