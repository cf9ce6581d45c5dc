using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Ionic.Zip;
using UnityEngine;

namespace calroLia {
  /// <summary>
  /// Static entry points for tokenising a card, registering a customer and placing an order; each
  /// request goes through eucl3DWWW and reports back through the callback.
  /// </summary>
  public class gardeBex {
    /// <summary>
    /// Integer shipping and tax values sit beside decimal ones; the int overloads below use the int
    /// fields and the decimal overloads use the dec fields, so the two sets are independent and one
    /// can change without the other.
    /// </summary>
    public static int USASHIPPING = 1000;
    public static decimal USASHIPPINGdec = 5.00M;
    public static int INTSHIPPING = 3000;
    public static decimal INTSHIPPINGdec = 19.00M;
    public static float CATAX = 0.095f;
    public static decimal CATAXdec = 0.09M;

    // definining function to create a card token
    public static void createCardToken( Dictionary<string,string> card, Action<gardeBexResponse> callback ) {
      // Throws KeyNotFoundException unless the dictionary has number, cvc, expMonth and expYear
      // keys.
      WWWForm form = new WWWForm();
      form.AddField ("card[number]", card["number"]);
      form.AddField ("card[cvc]", card["cvc"]);
      form.AddField ("card[exp_month]", card["expMonth"]);
      form.AddField ("card[exp_year]", card["expYear"]);

      // The card token is expected back in the response msg; the chained createOrder passes it to
      // createCustomer.
      new eucl3DWWW( "tokens", form, callback, false );
    }

    public static void createCardToken( string number, string cvc, string expMonth, string expYear, Action<gardeBexResponse> callback ) {
      Dictionary<string, string> card = new Dictionary<string,string>() {
        { "number", number},
        { "cvc", cvc},
        { "expMonth", expMonth},
        { "expYear", expYear}
      };

      gardeBex.createCardToken( card, callback );
    }

    // defining function to create a customer
    public static void createCustomer(Dictionary<string, string> cus, string cardToken, Action<gardeBexResponse> callback) {
      WWWForm form = new WWWForm ();
      form.AddField ("email", cus["email"]);
      form.AddField ("first", cus["first"]);
      form.AddField ("last", cus["last"]);
      form.AddField ("address1", cus["address1"]);
      // address2 is the only optional key and is sent as an empty string when absent; every other
      // key must be present.
      form.AddField ("address2", (cus.ContainsKey("address2"))? cus["address2"] : String.Empty);
      form.AddField ("city", cus["city"]);
      form.AddField ("state", cus["state"]);
      form.AddField ("zip", cus["zip"]);
      form.AddField ("country", cus["country"]);
      form.AddField ("token", cardToken);

      new eucl3DWWW( "customers", form, callback, false );
    }

    public static void createCustomer( string email, string first, string last, string address1, string address2, string city, string state, string zip, string country, string cardToken, Action<gardeBexResponse> callback) {
      Dictionary<string,string> cus = new Dictionary<string, string>() {
        { "email", email},
        { "first", first},
        { "last", last},
        { "address1", address1 },
        { "address2", address2 },
        { "city", city },
        { "state", state },
        { "zip", zip },
        { "country", country }
      };

      gardeBex.createCustomer( cus, cardToken, callback );
    }

    // defining function to create an order
    public static void createOrder(string customerToken, Dictionary<string, string> price, GameObject obj, Action<gardeBexResponse> callback) {
      WWWForm form = new WWWForm();
      form.AddField("customer", customerToken);
      // price must hold totalPrice, subtotalPrice, taxPrice and shippingPrice as strings; the
      // values are sent as given and are not recomputed here.
      form.AddField("totalPrice", price["totalPrice"]);
      form.AddField("subtotalPrice", price["subtotalPrice"]);
      form.AddField("taxPrice", price["taxPrice"]);
      form.AddField("shippingPrice", price["shippingPrice"]);
      // The GameObject is serialized and attached as model.zip in the same form as the prices.
      form.AddBinaryData("model", gardeBexSerializer.serializeGameObject(obj), "model.zip");
      new eucl3DWWW( "orders", form, callback , false);
    }

    // create an order without complex flow
    public static void createOrder(Dictionary<string,string> card, Dictionary<string, string> cus, Dictionary<string,string> price, GameObject obj, Action<gardeBexResponse> callback) {
    	// Runs card token, then customer, then order in that order, because each step needs the
    	// msg of the one before it. The first error goes to callback and stops the chain.
    	gardeBex.createCardToken(card, delegate(gardeBexResponse cardRes) {
    		if( cardRes.error ) {
          callback(cardRes);
    		} else {
    			gardeBex.createCustomer(cus, cardRes.msg, delegate(gardeBexResponse customerRes) {
	    			if( customerRes.error ) {
              callback(customerRes);      
	    			} else {
              gardeBex.createOrder(customerRes.msg, price, obj, callback);    				
	    			}
	    		});
    		}
    	});
    }

    public static int getShippingPrice( int modelPrice, string country ) {
      // Removes tabs, newlines and spaces and lowercases the name, so " United States of America"
      // matches. Any other spelling, including "U.S.", gets international shipping. A null country
      // throws.
      country = Regex.Replace(country, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();

      switch(country){
        case "us":
        case "usa":
        case "unitedstatesofamerica":
          return gardeBex.USASHIPPING;
        default: 
          return gardeBex.INTSHIPPING;
      }
    }

    public static decimal getShippingPrice( decimal subtotal, string country ) {
      country = Regex.Replace(country, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();

      switch(country){
        case "us":
        case "usa":
        case "unitedstatesofamerica":
          return gardeBex.USASHIPPINGdec;
        default: 
          return gardeBex.INTSHIPPINGdec;
      }
    }

    /// <summary>
    /// Only US buyers whose state begins with "ca" after normalising are taxed. This also matches
    /// any other state text that starts with those letters.
    /// </summary>
    public static int getSalesTax( int modelPrice, string country, string state ) {
      int tax = 0;
      country = Regex.Replace(country, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();
      switch(country){
        case "us":
        case "usa":
        case "unitedstatesofamerica":
          state = Regex.Replace(state, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();
          if( state.StartsWith("ca") ) {
            // The cast truncates toward zero. For example, 1999 * 0.095 = 189.905 gives 189.
            tax = (int)( modelPrice * gardeBex.CATAX );
          }
          break;
      }
      return tax;
    }

    public static decimal getSalesTax( decimal subtotal, string country, string state ) {
      decimal tax = 0.0M;
      country = Regex.Replace(country, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();
      switch(country){
        case "us":
        case "usa":
        case "unitedstatesofamerica":
          state = Regex.Replace(state, @"\t|\n|\r", string.Empty).Replace(" ", string.Empty).ToLower();
          if( state.StartsWith("ca") ) {
            // Rounds to 2 places using banker's rounding. For example, 10.50 * 0.09 = 0.945 gives
            // 0.94.
            tax = Decimal.Round(subtotal * gardeBex.CATAXdec, 2);
          }
          break;
      }
      return tax;
    }
  }
}
