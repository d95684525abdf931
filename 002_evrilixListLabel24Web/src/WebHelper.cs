using System;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;

namespace evrilix.ListLabel24.Web
{
	internal static class WebHelper
	{
		internal static bool IsValidGuid(string id)
		{
			return Guid.TryParse(id, out _);
		}

		/// <summary>"scheme://host[:port]/", with the application's path base before the last slash when includeApplicationPath is set.</summary>
		internal static string GetServerAddress(HttpContext httpContext, bool includeApplicationPath)
		{
			var request = httpContext.Request;
			string address = request.Scheme + "://" + request.Host.Value;
			if (includeApplicationPath)
				address += request.PathBase.Value;
			return address + "/";
		}

		/// <summary>The application's virtual path, "/" at the root.</summary>
		internal static string GetApplicationPath(this HttpRequest request)
		{
			return request.PathBase.HasValue ? request.PathBase.Value : "/";
		}

		/// <summary>The stream's whole content, from its start where it can seek; a stream that cannot be read throws NotSupportedException.</summary>
		internal static byte[] ReadAsByteArray(this Stream stream)
		{
			if (stream.CanSeek)
				stream.Position = 0;
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}

	/// <summary>The memory cache that keeps viewer and designer instances for the application's lifetime.</summary>
	internal static class MemoryCacheHelper
	{
		internal static IMemoryCache Default { get; } = new MemoryCache(new MemoryCacheOptions());
	}
}
