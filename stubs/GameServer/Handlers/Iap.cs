// Part of the game-server stand-in: "iap": in-app purchases. The stand-in has no billing service, so
// every purchase is answered unpaid (nothing is given).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class IapHandlers
	{
		public const int UNPAID = 2002;

		public static void Register()
		{
			Handlers.Register("iap", "*", (s, p) => Reply.Error(UNPAID, "unpaid: no billing service"));
		}
	}
}
