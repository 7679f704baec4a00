/*
 * Empty class in the Core.Services namespace with no members or behavior.
 */
using UnityEngine;

namespace Core.Services
{
    public class GameService
    {
    }
}
