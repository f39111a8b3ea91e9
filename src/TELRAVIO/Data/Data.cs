// The namespace that SubscriptionEndedWindow uses; it holds no type that this library calls.
namespace TELRAVIO.Data
{
}
