/*
 * Offer records pairing a ware, exposed as an ITrophy, with a price, exposed as an IPrice; the
 * classes differ only in the concrete types of ware and price they hold.
 */
using System;
using MsgPack.Serialization;
using UnityEngine.SocialPlatforms.Impl;

[Serializable]
public class CardOffer : IOffer {
    public CardContainerBase target;
    public Acorn priceAcorn;
    public bool isNewCard;
    
    public ITrophy ware {
        get { return target; }
    }

    public IPrice price {
        get { return priceAcorn; }
    }
}

[Serializable]
public class StockOffer : IOffer {
    public CardContainerBase target;
    /// <summary>
    /// Unlike the other offers, any resource pack can serve as the price here.
    /// </summary>
    public ResourcePack priceAcorn;
    
    public ITrophy ware {
        get { return target; }
    }

    public IPrice price {
        get { return priceAcorn; }
    }
}

[Serializable]
public class ChestOffer : IOffer {
    public Chest target;
    public Acorn priceAcorn;
    
    public ITrophy ware {
        get { return target; }
    }

    public IPrice price {
        get { return priceAcorn; }
    }
}

[Serializable]
public class AcornOffer : IOffer {
    public Acorn target;
    public string id;
    public int benefitPercent;
    public int withoutBenefitCount;
    public string icon;
    
    public ITrophy ware {
        get { return target; }
    }

    /// <summary>
    /// Builds a new zero-count Gold price on each read, so paying deducts nothing; only a negative
    /// gold balance would make it fail.
    /// </summary>
    public IPrice price {
        get { return new Gold(0); }
    }
}


[Serializable]
public class ResourceOffer : IOffer {
    public ResourcePack target;
    public Acorn priceAcorn;
    
    public ITrophy ware {
        get { return target; }
    }

    public IPrice price {
        get { return priceAcorn; }
    }
}

[Serializable]
public class BoosterOffer : IOffer {
    public CardContainerBase target;
    public Acorn priceAcorn;
    public ITrophy ware {
        get { return target; }
    }

    public IPrice price {
        get { return priceAcorn; }
    }
}
