using System;

namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// Camera and gallery; the handler gets the picture's bytes as its sender, or null.
    /// </summary>
    public interface IPictureService
    {
        void TakePhoto(EventHandler onResult);

        void ChoosePhotoFromGallery(EventHandler onResult);
    }
}
