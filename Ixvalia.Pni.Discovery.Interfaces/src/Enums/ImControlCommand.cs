/*
 * Numbers the IM steps 0 to 11, from Epm1 and Epm2 through Connect, IM1 to IM3 writes, IM0
 * filter-data and IM0 to IM3 reads, to Release; every later member is an alias.
 */
namespace Ixvalia.Pni.Discovery.Interfaces.Enums
{
  public enum ImControlCommand
  {
    Epm1 = 0,
    Epm2 = 1,
    Connect = 2,
    Im1Write = 3,
    Im2Write = 4,
    Im3Write = 5,
    Im0FilterDataRead = 6,
    Im0Read = 7,
    Im1Read = 8,
    Im2Read = 9,
    Im3Read = 10,
    Release = 11,
    Epm1DataSend = Epm1,
    EpmLookupRequest = Epm1,
    Epm2DataSend = Epm2,
    EpmLookupRequestPortUpdated = Epm2,
    CompleteConnectRequest = Connect,
    Im0WriteReqHeader = Connect,
    CompleteIm1WriteRequest = Im1Write,
    Im1WriteReqHeader = Im1Write,
    CompleteIm2WriteRequest = Im2Write,
    Im2WriteReqHeader = Im2Write,
    CompleteIm3WriteRequest = Im3Write,
    Im3WriteReqHeader = Im3Write,
    /// <summary>
    /// These aliases are offset by one: CompleteIm1ReadImplicitRequest equals Im0Read (7) and
    /// CompleteIm4ReadImplicitRequest equals Im3Read (10).
    /// </summary>
    CompleteIm0ReadImplicitRequest = Im0FilterDataRead,
    IodReadReqHeader = Im0FilterDataRead,
    CompleteIm1ReadImplicitRequest = Im0Read,
    Im0ReadReqHeader = Im0Read,
    CompleteIm2ReadImplicitRequest = Im1Read,
    Im1ReadReqHeader = Im1Read,
    CompleteIm3ReadImplicitRequest = Im2Read,
    Im2ReadReqHeader = Im2Read,
    CompleteIm4ReadImplicitRequest = Im3Read,
    Im3ReadReqHeader = Im3Read,
    CompleteReleaseRequest = Release,
    IodWriteReqHeader = Release
  }
}
