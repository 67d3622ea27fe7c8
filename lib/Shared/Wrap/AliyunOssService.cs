/*
 * Aliyun OSS file storage. The plug-in only registers it in its services; nothing calls a member
 * yet, so it has none.
 */
namespace Alrato.DiG.Shared.Wrap;

public interface IAliyunOssService
{
}

public class AliyunOssService : IAliyunOssService
{
}
