// Stand-in for the simulator's DaldeDor.Common.Models package: the contract that TypeUtil implements.
namespace DaldeDor.Common.Models;

public interface ITypeUtil
{
    int GetSendSW(dynamic sample);
}
