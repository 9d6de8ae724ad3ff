/*
 * The two chapter container animations, one per direction.
 */
namespace Game.UI.ChapterContainer
{
    internal enum EChAnim
    {
        RightDownloadChapters,
        LeftUploadChapters
    }
}
