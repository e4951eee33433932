// Stand-in for the image server: every content path under the base address (/content/...) answers with a blank
// placeholder image, a 1x1 white PNG, whatever photo it names.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renvedor.Server
{
    static class ImageService
    {
        static readonly byte[] Blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static void Map(WebApplication app) => app.MapGet("/content/{**path}", () => Results.File(Blank, "image/png"));
    }
}
