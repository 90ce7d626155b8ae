/*
 * Holds in-app purchase packages as UIIAPData keyed by packageID and exposes derived views: the
 * valid subscription kit and its expiry, the starter kit, and diamond store lists. Every package
 * id passed to a raw update or delete is also appended to updatedIDs. The kit properties and lists
 * rescan dataList on each access, so results reflect the last write.
 */
using System.Collections.Generic;
using System;

public class RuntimeIapTable : RuntimeDBTable<UIIAPData> {

    /// <summary>
    /// Collects ids from both updates and deletions, duplicates included; nothing in this class
    /// clears it, and DataReplace does not reset it either.
    /// </summary>
    public List<int> updatedIDs = new List<int>();

    public override int GetID(UIIAPData data)
    {
        return data.packageID;
    }

    public void DataReplace(List<IAPDataContent> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<IAPDataContent> datas)
    {
        if (datas == null) return;

        List<UIIAPData> uiDatas = new List<UIIAPData>();
        foreach (IAPDataContent data in datas)
        {
            if (data == null) continue;

            UIIAPData uiData = new UIIAPData(data);
            // The id is read through GetID on the converted row, whereas DataDelete reads
            // iapPackageID from the raw entry.
            updatedIDs.Add(GetID(uiData));
            uiDatas.Add(uiData);
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<IAPDataContent> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (IAPDataContent data in datas)
        {
            if (data == null) continue;
            updatedIDs.Add(data.iapPackageID);
            dataIDs.Add(data.iapPackageID);
        }
        DataDelete(dataIDs);
    }

    // Subscrption Kit
    public UIIAPData subscriptionKit
    {
        // Returns the first valid subscription kit in dataList order, or null. If several qualify,
        // which one comes first depends on the dictionary's enumeration order.
        get
        {
            return dataList.Find(x => x.isValid && x.isSubscriptionKit);
        }
    }

    public bool haveSubscriptionKit
    {
        get
        {
            return subscriptionKit != null;
        }
    }

    public DateTime subscriptionEndDate
    {
        get
        {
            // Returns DateTime.MinValue when there is no valid kit.
            return haveSubscriptionKit ? subscriptionKit.expireTime : DateTime.MinValue;
        }
    }

    public bool isSubscripting
    {
        get
        { 
            return haveSubscriptionKit && subscriptionEndDate.IsPast() == false;
        }
    }

    // Starter Kit
    public UIIAPData starterKit
    {
        get
        { 
            return dataList.Find(x => x.isValid && x.isStarterKit);
        }
    }

    public bool haveStarterKit
    {
        get
        {
            return starterKit != null;
        }
    }

    public List<UIIAPData> GetAvailableIAPs()
    {
        return FindAll(x => x.isValid);
    }

    // Shop-6
    public List<UIIAPData> GetDiamondList(bool withPackage = true)
    {
        List<UIIAPData> diamondList = new List<UIIAPData>(); 
        List<UIIAPData> products = FindAll(x => x.isValid && x.isDiamondStoreProduct);
        foreach (UIIAPData product in products)
        {
            // With withPackage false, only consumables granting more than zero diamonds pass; a
            // valid store product with diamond 0, or of any other type, is dropped.
            if (withPackage)
            {
                // All real product which can be exchanged into diamond.
                diamondList.Add(product);
            }
            else
            {
                // Products without diamond exchange. (ex: 25 diamond product)
                if (product.diamond > 0 &&
                    product.iAPType == IAPDataContent.IAPType.CONSUMABLE)
                {
                    diamondList.Add(product);
                }
            }
        }
        return diamondList;
    }
}
