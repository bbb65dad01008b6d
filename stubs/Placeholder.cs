namespace Redemption { }
