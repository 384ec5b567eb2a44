/*
 * Holds the image URL returned after an avatar upload, read from the imageUrl key.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class UploadAvatarResponse
    {
        [JsonProperty("imageUrl")] public string ImageUrl;
    }
}
