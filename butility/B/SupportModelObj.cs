/*
 * Carries a modelling request's fields (product, SKU, modeller, requester name, phone and company,
 * description and user) and flattens them into string key/value pairs with ToDictionary.
 */
using System.Collections.Generic;

namespace Galrarix.B
{
    /// <summary>
    /// 建模需求
    /// </summary>
    public class SupportModelObj
    {
        public string AskProdName { set; get; }
        public string AskSkuName { set; get; }
        /// <summary>
        /// 建模员名字，工作室名字
        /// </summary>
        public string ModelCompName { set; get; }
        public string AskUserName { set; get; }
        public string AskPhone { set; get; }
        public string AskCompName { set; get; }
        public string Description { set; get; }

        public string UserID { set; get; }

        /// <summary>
        /// Keys are spelled exactly as the property names. The collection initializer always adds
        /// all eight keys, so a null property becomes a null value rather than being left out.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string> { 
             { "AskProdName", AskProdName },  
            { "AskSkuName", AskSkuName },  
            { "ModelCompName", ModelCompName },  
            { "AskUserName", AskUserName },  
            { "AskPhone", AskPhone },  
            { "AskCompName", AskCompName },  
            { "Description", Description },  
            {"UserID",UserID}
            };      
        }
    }
}
