// Stand-in for the weather forecast service (/api/weather): forecasts from a simple climate model (latitude and day of the year).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class WeatherService
    {
        static readonly (int Code, string Text)[] Skies = { (100, "Sunny"), (101, "Partly Cloudy"), (103, "Cloudy"), (107, "Showers") };

        public static void Map(WebApplication app, ServerData d)
        {
            app.MapGet("/api/weather", (double latitude, double longitude) =>
            {
                var nearest = d.CampgroundList.OrderBy(cg => ServerData.Miles(latitude, longitude, (double)cg.Element("latitude"), (double)cg.Element("longitude"))).First();
                string sLocation = ServerData.Miles(latitude, longitude, (double)nearest.Element("latitude"), (double)nearest.Element("longitude")) < 50
                    ? (string)nearest.Element("city") + ", " + (string)nearest.Element("stateprovincecode") : $"{latitude:0.00}, {longitude:0.00}";
                (double High, double Low, int Sky) Day(DateTime dt)
                {
                    double dSeason = Math.Cos(2 * Math.PI * (dt.DayOfYear - 200) / 365.0);
                    double dHigh = 95 - 0.9 * Math.Abs(latitude) + 22 * dSeason;
                    int iSky = Math.Abs((int)(dt.DayOfYear * 7 + Math.Round(latitude * 3) + Math.Round(longitude * 5))) % Skies.Length;
                    return (Math.Round(dHigh), Math.Round(dHigh - 22), iSky);
                }
                var today = Day(ServerData.Today);
                return Results.Json(new
                {
                    Latitude = latitude, Longitude = longitude, Location = sLocation,
                    Forecasts = Enumerable.Range(0, 7).Select(i =>
                    {
                        var f = Day(ServerData.Today.AddDays(i));
                        return new { DailyHigh = f.High, DailyLow = f.Low, Date = ServerData.Today.AddDays(i), DailyPrecip = Skies[f.Sky].Code == 107 ? 0.2 : 0, DailySnow = 0, WeatherCode = Skies[f.Sky].Code, Description = Skies[f.Sky].Text };
                    }),
                    CurrentConditions = new { Date = DateTime.Now, Description = Skies[today.Sky].Text, Precip = Skies[today.Sky].Code == 107 ? 0.05 : 0, Temperature = Math.Round((today.High + today.Low) / 2), WeatherCode = Skies[today.Sky].Code }
                }, new System.Text.Json.JsonSerializerOptions { PropertyNamingPolicy = null });
            });
        }
    }
}
