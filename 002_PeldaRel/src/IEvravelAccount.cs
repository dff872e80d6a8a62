/*
 * Account contract for login, logout, registration and state queries. Login and register report
 * their result through a callback taking an int and a string.
 */
using System;
using UnityEngine;

public interface IEvravelAccount
{
	string Email { get; set; }
	/// <summary>
	/// Write-only, so the password can be set but never read back through this interface.
	/// </summary>
	string passwd { set; }
	void Login(Action<int, string> onloginResponse);
	void Login(Action<int, string> onloginResponse, string email, string passwd);
	void Logout();
	void Register(Action<int, string> onregisterResponse);
	void Register(Action<int, string> onregisterResponse, string email, string passwd);
	string GetState();
	string GetType();
	AccountState GetAccountState();
	AccountType GetAccountType();
	string GetEmailAddr();
}
