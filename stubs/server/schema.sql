-- Schema of the stand-in backend (stubs/server): the tables and only the columns the client's SQL
-- reads (README.md, "The stand-in server"), the stand-in's own t_rest_call, and the Oracle functions
-- that MariaDB's sql_mode=ORACLE lacks. No seed data. Loaded by start.sh into database telrebex.
-- Types: Oracle NUMBER(19)/NUMBER(10) -> BIGINT/INT, NUMBER -> DECIMAL(20,6), VARCHAR2 -> VARCHAR,
-- DATE -> DATETIME, CLOB -> TEXT.
SET sql_mode = 'ORACLE,NO_BACKSLASH_ESCAPES';

CREATE TABLE t_order (
  id BIGINT, client_id BIGINT,
  status INT, pieces INT, actual_pieces INT, delivery_type INT, des_type INT, item_type INT,
  special_goods INT, is_customs INT, is_insured INT, is_pick_up INT, is_publish INT, is_tax INT,
  volumetric_weight_mode INT, volumetric_weight_type INT,
  weight DECIMAL(20,6), actual_weight DECIMAL(20,6), scale_weight DECIMAL(20,6),
  volumetric_weight DECIMAL(20,6), volumetric_weight_ratio DECIMAL(20,6),
  length DECIMAL(20,6), width DECIMAL(20,6), height DECIMAL(20,6),
  actual_length DECIMAL(20,6), actual_width DECIMAL(20,6), actual_height DECIMAL(20,6),
  volume DECIMAL(20,6), actual_volume DECIMAL(20,6), total_amount DECIMAL(20,6), unit_price DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, bill_date DATETIME, storage_date DATETIME,
  out_date DATETIME, sign_date DATETIME, pod DATETIME,
  waybill_num VARCHAR(255), tracking_num VARCHAR(255), refer_num VARCHAR(255), telrebex_num VARCHAR(255),
  telrebex_warehousing_code VARCHAR(255), reservation_num VARCHAR(255), express_model_code VARCHAR(255),
  des VARCHAR(255), departure VARCHAR(255), check_in_site VARCHAR(255), manager_name VARCHAR(255),
  customs_num VARCHAR(255), terms VARCHAR(255), oper_memo VARCHAR(255), service_provider VARCHAR(255),
  delivery_express VARCHAR(255), memo VARCHAR(255), memo1 VARCHAR(255), memo2 VARCHAR(255),
  memo3 VARCHAR(255), memo4 VARCHAR(255), memo5 VARCHAR(255), volumetric_weight_description VARCHAR(255),
  sender_name VARCHAR(255), sender_addr VARCHAR(255), sender_email VARCHAR(255), sender_phone VARCHAR(255),
  sender_unit VARCHAR(255), receiver_name VARCHAR(255), receiver_unit VARCHAR(255), receiver_addr VARCHAR(255),
  receiver_city VARCHAR(255), receiver_postcode VARCHAR(255), receiver_province VARCHAR(255),
  receiver_phone VARCHAR(255), receiver_email VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_client (
  id BIGINT, status INT, paydays INT, credit_status INT, source INT, print_pick INT,
  credit_limit DECIMAL(20,6), create_date DATETIME, modify_date DATETIME,
  name VARCHAR(255), type VARCHAR(255), feature VARCHAR(255), manager_name VARCHAR(255),
  settler_name VARCHAR(255), settlement_mode VARCHAR(255), auth_id VARCHAR(255), email VARCHAR(255),
  mobile_phone VARCHAR(255), telephone VARCHAR(255), fax VARCHAR(255), qq VARCHAR(255), wechat VARCHAR(255),
  msn VARCHAR(255), skype VARCHAR(255), address VARCHAR(255), memo VARCHAR(255), service_user_name VARCHAR(255),
  sender_name VARCHAR(255), sender_address VARCHAR(255), sender_city VARCHAR(255), sender_country VARCHAR(255),
  sender_province VARCHAR(255), sender_postcode VARCHAR(255), sender_phone VARCHAR(255), sender_sms VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255), pay_account VARCHAR(255)
);

CREATE TABLE t_client_payment (client_id BIGINT, pay_account VARCHAR(255), bill_type VARCHAR(255));

CREATE TABLE t_cache_amount (pay_account VARCHAR(255), amount DECIMAL(20,6), update_date DATETIME);

CREATE TABLE t_client_bill_processing (
  order_id BIGINT, type INT, bill_date DATETIME, modify_date DATETIME, memo VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_client_discount (
  id BIGINT, client_id BIGINT, express_model_id BIGINT, status INT,
  discount0 DECIMAL(20,6), discount1 DECIMAL(20,6), discount2 DECIMAL(20,6), special_discount TEXT,
  create_date DATETIME, modify_date DATETIME, memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_client_price (
  id BIGINT, client_id BIGINT, express_model_id BIGINT, status INT, is_month_total_weight INT,
  unit_price DECIMAL(20,6), weight_limit DECIMAL(20,6), unit_price_rule TEXT, memo VARCHAR(255)
);

CREATE TABLE t_order_fee (
  id BIGINT, order_id BIGINT, is_payment INT, amount DECIMAL(20,6), unit_price DECIMAL(20,6),
  modify_date DATETIME, type VARCHAR(255), memo VARCHAR(255)
);

CREATE TABLE t_order_fee_receivable (
  id BIGINT, order_id BIGINT, pay_type INT, amount DECIMAL(20,6), description VARCHAR(255)
);

CREATE TABLE t_order_tracking (
  id BIGINT, order_id BIGINT, etd DATETIME, eta DATETIME, two_etd DATETIME, two_eta DATETIME,
  pickup_date DATETIME, demolition_date DATETIME, delivery_date DATETIME,
  lading_num VARCHAR(255), container_num VARCHAR(255), two_carrier VARCHAR(255), check_link VARCHAR(255),
  vessel VARCHAR(255), voyage VARCHAR(255), memo VARCHAR(255)
);

CREATE TABLE t_tracking_item (
  id BIGINT, order_id BIGINT, status INT, time DATETIME, create_date DATETIME, modify_date DATETIME,
  source VARCHAR(255), location VARCHAR(255), info VARCHAR(255), local_info VARCHAR(255),
  standard_info VARCHAR(255), standard_location VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_tracking_config (
  id BIGINT, status INT, tracking_status INT, create_date DATETIME, modify_date DATETIME,
  code VARCHAR(255), name VARCHAR(255), alias VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_log (
  id BIGINT, ref_id BIGINT, status INT, create_date DATETIME, modify_date DATETIME,
  source VARCHAR(255), type VARCHAR(255), memo VARCHAR(255), ip VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255), param TEXT
);

CREATE TABLE t_order_attachment (
  id BIGINT, order_id BIGINT, name VARCHAR(255), path VARCHAR(255), memo VARCHAR(255)
);

CREATE TABLE t_packing_list (
  id BIGINT, order_id BIGINT, status INT, is_charged INT, is_magnetic INT, is_dangerous INT,
  weight DECIMAL(20,6), length DECIMAL(20,6), width DECIMAL(20,6), height DECIMAL(20,6),
  actual_weight DECIMAL(20,6), actual_length DECIMAL(20,6), actual_width DECIMAL(20,6), actual_height DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, packing_no VARCHAR(255), reservation_num VARCHAR(255),
  amazon_telrebex_num VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_packing_list_pre (
  id BIGINT, order_id BIGINT, status INT, is_charged INT, is_magnetic INT, is_dangerous INT,
  weight DECIMAL(20,6), length DECIMAL(20,6), width DECIMAL(20,6), height DECIMAL(20,6),
  packing_no VARCHAR(255), reservation_num VARCHAR(255), amazon_telrebex_num VARCHAR(255)
);

CREATE TABLE t_cargo (
  id BIGINT, packing_list_id BIGINT, quantity INT, actual_quantity INT, is_charged INT, status INT,
  weight DECIMAL(20,6), value DECIMAL(20,6), create_date DATETIME, modify_date DATETIME,
  sku VARCHAR(255), name VARCHAR(255), alias VARCHAR(255), hs_code VARCHAR(255), unit VARCHAR(255),
  model VARCHAR(255), brand VARCHAR(255), material VARCHAR(255), material_alias VARCHAR(255),
  purpose VARCHAR(255), purpose_alias VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_cargo_pre (
  id BIGINT, packing_list_id BIGINT, quantity INT, is_charged INT, status INT,
  weight DECIMAL(20,6), value DECIMAL(20,6), create_date DATETIME, modify_date DATETIME,
  sku VARCHAR(255), name VARCHAR(255), alias VARCHAR(255), hs_code VARCHAR(255), unit VARCHAR(255),
  model VARCHAR(255), brand VARCHAR(255), material VARCHAR(255), material_alias VARCHAR(255),
  purpose VARCHAR(255), purpose_alias VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_real_packing_list (
  id BIGINT, order_id BIGINT, status INT,
  weight DECIMAL(20,6), length DECIMAL(20,6), width DECIMAL(20,6), height DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, packing_no VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_package (
  id BIGINT, order_id BIGINT, status INT,
  weight DECIMAL(20,6), length DECIMAL(20,6), width DECIMAL(20,6), height DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, package_no VARCHAR(255), boxes VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_package_detail (
  id BIGINT, package_id BIGINT, send_qty INT, receive_qty INT, status INT,
  create_date DATETIME, modify_date DATETIME, sku VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_cost (id BIGINT, order_id BIGINT, cost_type VARCHAR(255), amount DECIMAL(20,6));

CREATE TABLE t_payment (tno VARCHAR(255), restime DATETIME);

CREATE TABLE t_withhold (
  client_id BIGINT, amount DECIMAL(20,6), create_date DATETIME, modify_date DATETIME,
  bill_num VARCHAR(255), memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_product_channel (
  id BIGINT, country_id BIGINT,
  status INT, type INT, delivery_type INT, is_charged INT, validated INT, volumetric_method INT,
  volumetric_ratio INT, volumetric_type INT, volumetric_validated INT, insured INT, published INT,
  create_date DATETIME, modify_date DATETIME,
  code VARCHAR(255), name VARCHAR(255), description VARCHAR(255), extraction_time VARCHAR(255),
  express_model_group VARCHAR(255), manager VARCHAR(255), position VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255),
  validate_rule TEXT, price_rule TEXT, volumetric_rule TEXT, clearance_fee_rule TEXT, tax_refund_fee_rule TEXT
);

CREATE TABLE t_product_channel_country (product_channel_id BIGINT, country_id BIGINT, status INT);

CREATE TABLE t_express_model (express_model_group VARCHAR(255));

CREATE TABLE t_country (
  id BIGINT, status INT, code VARCHAR(255), cname VARCHAR(255), ename VARCHAR(255), name VARCHAR(255)
);

CREATE TABLE t_area (
  area_id BIGINT, price_id BIGINT, status INT, discount DECIMAL(20,6), weight_limit DECIMAL(20,6),
  length_limit DECIMAL(20,6), volume_limit DECIMAL(20,6), name VARCHAR(255), charged_mark VARCHAR(255),
  estimated_time VARCHAR(255), description VARCHAR(255)
);

CREATE TABLE t_price (
  id BIGINT, status INT, type INT, customs_fee DECIMAL(20,6), fuel_fee DECIMAL(20,6), discount DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, name VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_warehouse (
  id BIGINT, status INT, code VARCHAR(255), name VARCHAR(255), country VARCHAR(255), state VARCHAR(255),
  city VARCHAR(255), address VARCHAR(255), zip_code VARCHAR(255), contact_person VARCHAR(255),
  contact_phone VARCHAR(255), memo VARCHAR(255)
);

CREATE TABLE t_amazon_warehouse (
  id BIGINT, status INT, code VARCHAR(255), name VARCHAR(255), country VARCHAR(255), state VARCHAR(255),
  city VARCHAR(255), address VARCHAR(255), zip_code VARCHAR(255), contact_person VARCHAR(255),
  contact_phone VARCHAR(255), memo VARCHAR(255),
  create_date DATETIME, modify_date DATETIME, create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_pickup (
  id BIGINT, client_id BIGINT, pieces INT, status INT, weight DECIMAL(20,6), volume DECIMAL(20,6),
  pickup_date DATETIME, create_date DATETIME, modify_date DATETIME,
  province VARCHAR(255), city VARCHAR(255), address VARCHAR(255), contact VARCHAR(255), phone VARCHAR(255),
  pickup_name VARCHAR(255), pickup_phone VARCHAR(255), license_plate VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_service_provider (
  id BIGINT, status INT, cooperation_status INT, discount DECIMAL(20,6),
  name VARCHAR(255), address VARCHAR(255), contact VARCHAR(255), phone VARCHAR(255),
  account VARCHAR(255), password VARCHAR(255), website VARCHAR(255), memo VARCHAR(255)
);

CREATE TABLE t_service_provider_bill (
  id BIGINT, service_provider_id BIGINT, status INT, payment_status INT, order_count INT,
  amount DECIMAL(20,6), original_amount DECIMAL(20,6), exchange_rate DECIMAL(20,6), create_date DATETIME,
  bill_num VARCHAR(255), currency VARCHAR(255), memo VARCHAR(255), create_user VARCHAR(255)
);

CREATE TABLE t_service_provider_bill_item (
  id BIGINT, bill_id BIGINT, client_id BIGINT, status INT,
  weight DECIMAL(20,6), amount DECIMAL(20,6), service_provider_weight DECIMAL(20,6),
  service_provider_amount DECIMAL(20,6), diff_weight DECIMAL(20,6), diff_amount DECIMAL(20,6),
  create_date DATETIME, modify_date DATETIME, waybill_num VARCHAR(255), transfer_num VARCHAR(255),
  tracking_num VARCHAR(255), telrebex_num VARCHAR(255), description VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_service_provider_payment (
  id BIGINT, service_provider_id BIGINT, status INT, payment_method INT,
  payment_date DATETIME, create_date DATETIME, modify_date DATETIME,
  payment_num VARCHAR(255), payment_user VARCHAR(255), payment_account VARCHAR(255),
  description VARCHAR(255), memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_service_provider_pay_item (payment_id BIGINT, bill_num VARCHAR(255), payment_amount DECIMAL(20,6));

CREATE TABLE t_service_provider_refund (
  id BIGINT, service_provider_id BIGINT, status INT, amount DECIMAL(20,6), refund_amount DECIMAL(20,6),
  refund_date DATETIME, create_date DATETIME, modify_date DATETIME,
  batch_num VARCHAR(255), memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_service_provider_refund_item (refund_id BIGINT, waybill_num VARCHAR(255), tracking_num VARCHAR(255));

CREATE TABLE t_service_provider_transaction (
  service_provider_id BIGINT, amount DECIMAL(20,6), create_date DATETIME, transfer_date DATETIME,
  reference_no VARCHAR(255), system_account VARCHAR(255), other_account VARCHAR(255), memo VARCHAR(255),
  create_user VARCHAR(255)
);

CREATE TABLE t_service_type (
  id BIGINT, service_provider_id BIGINT, status INT, create_date DATETIME, modify_date DATETIME,
  name VARCHAR(255), api_code VARCHAR(255), memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_sorting_rule (
  id BIGINT, status INT, create_date DATETIME, modify_date DATETIME, name VARCHAR(255),
  description VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255), rule TEXT
);

CREATE TABLE t_organization (
  id BIGINT, status INT, type INT, create_date DATETIME, modify_date DATETIME,
  name VARCHAR(255), alias VARCHAR(255), address VARCHAR(255), contact VARCHAR(255), phone VARCHAR(255),
  memo VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255)
);

CREATE TABLE t_role (
  id BIGINT, status INT, create_date DATETIME, modify_date DATETIME, name VARCHAR(255),
  description VARCHAR(255), create_user VARCHAR(255), modify_user VARCHAR(255), permission TEXT
);

CREATE TABLE t_user (id BIGINT, create_date DATETIME, account VARCHAR(255), name VARCHAR(255), password VARCHAR(255));

CREATE TABLE t_currency (name VARCHAR(255), exchange_rate DECIMAL(20,6));

CREATE TABLE t_charge (type VARCHAR(255));

CREATE TABLE t_config ("KEY" VARCHAR(255), value TEXT);

-- The stand-in's own record of the REST calls it answered ("body" is a keyword in ORACLE mode).
CREATE TABLE t_rest_call (id BIGINT AUTO_INCREMENT PRIMARY KEY, path VARCHAR(1000), request_body LONGTEXT, call_time DATETIME);

-- Oracle functions that MariaDB lacks, written in MariaDB's default syntax.
SET sql_mode = 'NO_BACKSLASH_ESCAPES';
DELIMITER //

-- TO_DATE(text, format): the client passes "yyyy-MM-dd HH:mm:ss" and culture-formatted strings
-- ("2024/1/5 0:00:00", "1/5/2024 12:00:00 AM", "01/05/2024 00:00:00", "2024-01-05T00:00:00",
-- "2024-1-5", date-only rests of these). Year-first or month-first, '/', '-' or 'T' separators;
-- a format without hours gives the day alone.
CREATE FUNCTION to_date(s VARCHAR(100), fmt VARCHAR(100)) RETURNS DATETIME DETERMINISTIC NO SQL
BEGIN
  DECLARE v VARCHAR(100) DEFAULT TRIM(REPLACE(REPLACE(s, '/', '-'), 'T', ' '));
  DECLARE d DATETIME;
  IF v REGEXP '^[0-9]{4}-' THEN
    SET d = STR_TO_DATE(v, '%Y-%c-%e %H:%i:%s');
    IF d IS NULL THEN SET d = STR_TO_DATE(SUBSTRING_INDEX(v, ' ', 1), '%Y-%c-%e'); END IF;
  ELSEIF v REGEXP '[AaPp][Mm]$' THEN
    SET d = STR_TO_DATE(v, '%c-%e-%Y %l:%i:%s %p');
  ELSE
    SET d = STR_TO_DATE(v, '%c-%e-%Y %H:%i:%s');
    IF d IS NULL THEN SET d = STR_TO_DATE(SUBSTRING_INDEX(v, ' ', 1), '%c-%e-%Y'); END IF;
  END IF;
  IF LOWER(fmt) NOT LIKE '%hh%' THEN SET d = DATE(d); END IF;
  RETURN d;
END//

-- TRUNC(date): the day at midnight (the client truncates only dates).
CREATE FUNCTION trunc(d DATETIME) RETURNS DATETIME DETERMINISTIC NO SQL
RETURN DATE(d)//

-- NLSSORT(text, 'NLS_SORT=SCHINESE_PINYIN_M'): a GBK key, whose order puts common Chinese
-- characters in pinyin order.
CREATE FUNCTION nlssort(x VARCHAR(4000), nls VARCHAR(100)) RETURNS VARCHAR(4000) CHARACTER SET gbk COLLATE gbk_chinese_ci
DETERMINISTIC NO SQL
RETURN CONVERT(x USING gbk)//

DELIMITER ;
SET sql_mode = 'ORACLE,NO_BACKSLASH_ESCAPES';
