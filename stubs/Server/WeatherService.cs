// Stand-in for the weather service (GET /api/weather/forecast): the forecast at the campground nearest a position, for the
// days asked, computed from its area's monthly climate (data/weather.xml) with a day-to-day swing; the current conditions now.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    /// <summary>
    /// Map reads weather.xml once, when the route is registered, and each request then resolves its
    /// position to the nearest campground by Miles and to that campground's area record, answering
    /// 400 when latitude or longitude does not parse. Forecast depends only on the date and the
    /// campground id, so repeated calls agree, and the current temperature moves from the day's low
    /// at 04:00 to its high at 16:00 along a cosine.
    /// </summary>
    static class WeatherService
    {
        static readonly JsonSerializerOptions Pascal = new JsonSerializerOptions { PropertyNamingPolicy = null };

        class Day
        {
            public DateTime Date;
            public int High, Low, Precip, Code;
            public bool Snow;
            public string Description;
        }

        public static void Map(WebApplication app, ServerData d)
        {
            XElement xeWeather = XElement.Load(Path.Combine(AppContext.BaseDirectory, "data", "weather.xml"));

            app.MapGet("/api/weather/forecast", (HttpContext c) =>
            {
                string Q(string n) => c.Request.Query[n].ToString();
                double? dLat = ServerData.Number(Q("latitude")), dLon = ServerData.Number(Q("longitude"));
                if (dLat == null || dLon == null) return Results.Json(new { ErrorMessage = "A latitude and a longitude are required." }, Pascal, statusCode: 400);
                DateTime dtStart = DateTime.TryParse(Q("startDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) ? dt.Date : ServerData.Today;
                int iDays = int.TryParse(Q("days"), out int i) ? Math.Clamp(i, 1, 10) : 4;
                bool bCelsius = Q("unit") == "C";

                XElement cg = d.CampgroundList.OrderBy(x => ServerData.Miles(dLat.Value, dLon.Value, (double)x.Element("latitude"), (double)x.Element("longitude"))).First();
                XElement area = xeWeather.Elements("area").First(a => (int)a.Attribute("campground") == (int)cg.Element("id"));
                int T(int iFahrenheit) => bCelsius ? (int)Math.Round((iFahrenheit - 32) * 5 / 9.0) : iFahrenheit;

                var days = Enumerable.Range(0, iDays).Select(n => Forecast(area, dtStart.AddDays(n))).ToList();
                Day today = Forecast(area, ServerData.Today);
                DateTime dtNow = DateTime.Now;
                double dDaylight = (1 - Math.Cos(2 * Math.PI * (dtNow.Hour - 4) / 24.0)) / 2;
                return Results.Json(new
                {
                    Latitude = (double)cg.Element("latitude"),
                    Longitude = (double)cg.Element("longitude"),
                    Location = $"{(string)cg.Element("city")}, {(string)cg.Element("stateprovincecode")}",
                    Forecasts = days.Select(x => new
                    {
                        x.Date, DailyHigh = T(x.High), DailyLow = T(x.Low), DailyPrecip = x.Precip, DailySnow = x.Snow ? x.Precip : 0,
                        WeatherCode = x.Code, x.Description
                    }),
                    CurrentConditions = new
                    {
                        Date = dtNow, today.Description, Precip = today.Precip, WeatherCode = today.Code,
                        Temperature = T((int)Math.Round(today.Low + (today.High - today.Low) * dDaylight))
                    }
                }, Pascal);
            });
        }

        /// <summary>A day's weather: the month's climate with a swing that follows the day, the sky from the chance of precipitation.</summary>
        static Day Forecast(XElement area, DateTime dtDate)
        {
            int Month(string sName) => int.Parse(((string)area.Attribute(sName)).Split(',')[dtDate.Month - 1], CultureInfo.InvariantCulture);
            int iDay = (dtDate - new DateTime(2000, 1, 1)).Days + (int)area.Attribute("campground");
            int iSwing = (int)Math.Round(7 * Math.Sin(iDay * 0.7));
            var day = new Day
            {
                Date = dtDate, High = Month("high") + iSwing, Low = Month("low") + iSwing * 2 / 3,
                Precip = Math.Clamp((int)Math.Round((Month("precip") + 25 * Math.Sin(iDay * 1.3)) / 5) * 5, 0, 95)
            };
            day.Snow = day.Precip >= 40 && (day.High + day.Low) / 2 <= 34;
            (day.Code, day.Description) = day.Snow ? (106, "Snow")
                : day.Precip >= 60 ? (110, "Rain") : day.Precip >= 40 ? (104, "Showers")
                : day.Precip >= 25 ? (103, "Cloudy") : day.Precip >= 12 ? (101, "Partly Cloudy") : (100, "Sunny");
            return day;
        }
    }
}
