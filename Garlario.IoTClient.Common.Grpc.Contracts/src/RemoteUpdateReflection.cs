/*
 * Builds, once per process, the protobuf file descriptor for the contracts in this namespace and
 * declares the status enum those contracts use. The static constructor decodes an embedded base64
 * block into descriptor bytes. It hands those bytes to the protobuf runtime with the CLR types
 * they map to: one enum, and three message classes with their parsers and property names. The
 * Descriptor property then returns that cached object for reflection over the messages.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate {

  public static partial class RemoteupdateReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once before the first use of the class, so Descriptor is never read before descriptor
    /// is assigned.
    /// </summary>
    static RemoteupdateReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJyZW1vdGV1cGRhdGUucHJvdG8SDHJlbW90ZXVwZGF0ZSIHCgVFbXB0eSJs",
            "ChNSZW1vdGVVcGRhdGVQYWNrYWdlEgoKAklkGAEgASgJEgwKBE5hbWUYAiAB",
            "KAkSDwoHVmVyc2lvbhgDIAEoCRIqCgZTdGF0dXMYBCABKA4yGi5yZW1vdGV1",
            "cGRhdGUuVXBkYXRlU3RhdHVzIjYKCFJlc3BvbnNlEioKBlN0YXR1cxgBIAEo",
            "DjIaLnJlbW90ZXVwZGF0ZS5VcGRhdGVTdGF0dXMqlAEKDFVwZGF0ZVN0YXR1",
            "cxIHCgNOZXcQABINCglBdmFpbGFibGUQBhIPCgtEb3dubG9hZGluZxAHEg4K",
            "CkRvd25sb2FkZWQQARISCg5SZWFkeUZvclVwZGF0ZRAFEgwKCE5vdGlmaWVk",
            "EAgSDgoKSW5zdGFsbGluZxAJEg0KCUNvbXBsZXRlZBADEgoKBkZhaWxlZBAE",
            "Mr8BChdSZW1vdGVVcGRhdGVHcnBjU2VydmljZRJXChtPblJlYWR5VG9VcGRh",
            "dGVQYWNrYWdlRXZlbnQSEy5yZW1vdGV1cGRhdGUuRW1wdHkaIS5yZW1vdGV1",
            "cGRhdGUuUmVtb3RlVXBkYXRlUGFja2FnZTABEksKDkluc3RhbGxQYWNrYWdl",
            "EiEucmVtb3RldXBkYXRlLlJlbW90ZVVwZGF0ZVBhY2thZ2UaFi5yZW1vdGV1",
            "cGRhdGUuUmVzcG9uc2VCNaoCMlRlY2FuLklvVENsaWVudC5Db21tb24uR3Jw",
            "Yy5Db250cmFjdHMuUmVtb3RlVXBkYXRlYgZwcm90bzM="));
      // The empty array means the file depends on no other descriptors. The type-info entries and
      // property-name arrays are matched by position to the messages and fields in the decoded
      // bytes, so they must stay in step with them.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.UpdateStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.Empty), global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.Empty.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.RemoteUpdatePackage), global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.RemoteUpdatePackage.Parser, new[]{ "Id", "Name", "Version", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.Response), global::Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.Response.Parser, new[]{ "Status" }, null, null, null, null)
          }));
    }
    #endregion

  }
#region Enums
  /// <summary>
  /// The numbers, not the declaration order, are what serialized messages carry, so entries can be
  /// reordered here but not renumbered. A field never set holds 0 and so reads as New.
  /// </summary>
  public enum UpdateStatus {
    New = 0,
    Available = 6,
    Downloading = 7,
    Downloaded = 1,
    ReadyForUpdate = 5,
    Notified = 8,
    Installing = 9,
    Completed = 3,
    Failed = 4
  }
#endregion
}
#endregion Designer generated code
