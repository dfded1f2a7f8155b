// Stand-in for Google Secret Manager, which can't be reached here: a gRPC server with the two calls
// ApiCore.Common makes, over secrets read from the folder the SecretsDir setting names, laid out
// as <project>/<secret>/<version number>, each file a version's payload.
using Google.Cloud.SecretManager.V1;
using Google.Protobuf;
using Grpc.Core;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddGrpc();
var app = builder.Build();
app.MapGrpcService<SecretStore>();
app.Run();

class SecretStore(IConfiguration configuration) : SecretManagerService.SecretManagerServiceBase
{
    string Folder(string projectId, string secretId) =>
        Path.Combine(configuration["SecretsDir"], projectId, secretId);

    static RpcException NotFound(string name) => new(new Status(StatusCode.NotFound, $"{name} not found"));

    public override Task<Secret> GetSecret(GetSecretRequest request, ServerCallContext context)
    {
        var name = SecretName.Parse(request.Name);
        if (!Directory.Exists(Folder(name.ProjectId, name.SecretId))) throw NotFound(request.Name);
        return Task.FromResult(new Secret { SecretName = name });
    }

    public override Task<AccessSecretVersionResponse> AccessSecretVersion(
        AccessSecretVersionRequest request, ServerCallContext context)
    {
        var name = SecretVersionName.Parse(request.Name);
        var folder = Folder(name.ProjectId, name.SecretId);
        var version = name.SecretVersionId;
        // "latest" is the version with the highest number.
        if (version == "latest" && Directory.Exists(folder))
            version = Directory.GetFiles(folder).Select(Path.GetFileName).MaxBy(int.Parse);
        var file = Path.Combine(folder, version ?? "");
        if (!File.Exists(file)) throw NotFound(request.Name);
        return Task.FromResult(new AccessSecretVersionResponse
        {
            SecretVersionName = new SecretVersionName(name.ProjectId, name.SecretId, version),
            Payload = new SecretPayload { Data = ByteString.CopyFrom(File.ReadAllBytes(file)) }
        });
    }
}
